// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data
{
    public enum Operator
    {
        Equals
    }
}
