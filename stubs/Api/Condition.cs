// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data.Projects
{
    public class Condition
    {
        public Condition(Data.Operator @operator, string value)
        {
            Operator = @operator;
            Value = value;
        }
        public Data.Operator Operator { get; }
        public string Value { get; }
    }
}
