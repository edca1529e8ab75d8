// Stand-in assembly attributes: the tests drive the bus-mapping jobs through the framework's internal job interface; the frame
// stand-in reads the connector's known message types.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Brasatra.Dtm.Tests")]
[assembly: InternalsVisibleTo("FdtFrame")]
