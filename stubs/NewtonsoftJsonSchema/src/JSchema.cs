// Stand-in for Newtonsoft.Json.Schema (Json.NET Schema, not served under a usable licence): only the
// members this product calls, JSchema.Parse and JToken.IsValid, handing the work on to NJsonSchema.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    public class JSchema
    {
        private readonly NJsonSchema.JsonSchema _schema;

        private JSchema(NJsonSchema.JsonSchema schema)
        {
            _schema = schema;
        }

        public static JSchema Parse(string json)
        {
            return new JSchema(NJsonSchema.JsonSchema.FromJsonAsync(json).GetAwaiter().GetResult());
        }

        internal bool Validate(JToken token)
        {
            return !_schema.Validate(token).Any();
        }
    }

    public static class SchemaExtensions
    {
        public static bool IsValid(this JToken source, JSchema schema)
        {
            return schema.Validate(source);
        }
    }
}
