/*
 * Data-contract request for stored preferences; its only content is the invoke id handed to
 * RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    [DataContract]
    public class LoadPreferencesRequest : RequestBase
    {
        public LoadPreferencesRequest(Guid invokeId) : base(invokeId)
        {
        }
    }
}
