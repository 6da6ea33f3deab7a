// Stand-in for Revit's API: extensible storage; schemas live for the process, entities on elements.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> schemas = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid, Dictionary<string, Type> fields)
        {
            GUID = guid;
            Fields = fields;
        }

        public Guid GUID { get; }
        internal Dictionary<string, Type> Fields { get; }

        public static Schema Lookup(Guid guid) => schemas.TryGetValue(guid, out Schema schema) ? schema : null;

        internal static void Register(Schema schema) => schemas.Add(schema.GUID, schema);
    }

    public class FieldBuilder
    {
        internal FieldBuilder()
        {
        }
    }

    public class SchemaBuilder
    {
        private readonly Guid guid;
        private readonly Dictionary<string, Type> fields = new Dictionary<string, Type>();

        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        /// <summary>
        /// The name is dropped here, where Revit keeps it as the schema's SchemaName.
        /// </summary>
        public void SetSchemaName(string schemaName)
        {
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            fields.Add(fieldName, fieldType);
            // This builder is empty; Revit's FieldBuilder can set more about the field, such as
            // its documentation.
            return new FieldBuilder();
        }

        public Schema Finish()
        {
            var schema = new Schema(guid, fields);
            Schema.Register(schema);
            return schema;
        }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>An empty entity, as an element gives where none of the schema is stored.</summary>
        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public void Set<T>(string fieldName, T value) => values[Field<T>(fieldName)] = value;

        public T Get<T>(string fieldName) => values.TryGetValue(Field<T>(fieldName), out object value) ? (T)value : default(T);

        private string Field<T>(string fieldName)
        {
            if (Schema == null || !Schema.Fields.TryGetValue(fieldName, out Type type) || type != typeof(T))
                throw new ArgumentException("The schema has no field " + fieldName + " of type " + typeof(T).Name + ".");
            return fieldName;
        }
    }
}
