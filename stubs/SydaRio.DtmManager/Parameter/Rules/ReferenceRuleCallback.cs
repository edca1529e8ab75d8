// Stand-in for the DTM framework's reference-rule delegate (SydaRio.DtmManager.Parameter.Rules), written from its callers.
using System.Collections.Generic;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.Parameter.Rules
{
    /// <summary>
    /// Called when a source property of a reference rule changes. <paramref name="referencingParameters"/> holds the
    /// sources of every rule that targets <paramref name="targetParameter"/>, in registration order.
    /// </summary>
    public delegate void ReferenceRuleCallback(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
        IParameter targetParameter, ushort targetPropertyId, object state);
}
