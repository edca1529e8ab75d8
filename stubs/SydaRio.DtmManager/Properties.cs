// Stand-in assembly attributes: the tests drive the bus-mapping jobs through the framework's internal job interface.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Brasatra.Dtm.Tests")]
