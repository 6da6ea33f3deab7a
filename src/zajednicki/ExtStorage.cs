using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace SELMEMEX.zajednicki
{
    /// <summary>
    /// Tool settings are stored on the ProjectInformation element, with one schema GUID per tool.
    /// Changing a GUID orphans data already saved in projects.
    /// </summary>
    class ExtStorage
    {
        /// <summary>
        /// A schema's fields are fixed once it exists, so adding a field here needs a new GUID.
        /// </summary>
        public static readonly Guid PipeDimChemaGuid = new Guid("51E050AC-3E09-4125-AF22-15CDE82FF392");
        public static readonly Guid BranchTagDataGuid = new Guid("34AF08D9-6C98-4FFA-8660-65C53F25FB33");
        public static readonly Guid EvenlyDistDataGuid = new Guid("33DA9943-1EDD-4E53-A817-853351341155");

        /// <summary>
        /// Overwrites the project's stored pipe-tag offsets. Callers must not have an open
        /// transaction, because this method starts its own.
        /// </summary>
        public static void SavePipeTagOffset(Document doc, string offsetXl, string offsetYl, string offsetXr, string offsetYr, string pipeTag)
        {
            // Proveravamo da li schema vec postoji
            Schema schema = Schema.Lookup(PipeDimChemaGuid);

            // Ako schema ne postoji, napravimo novu (tipicno se ovo uradi samo prvi put)
            if (schema == null)
            {
                // The schema is built only when no schema with this GUID is loaded in the session.
                SchemaBuilder schemaBuilder = new SchemaBuilder(PipeDimChemaGuid);
                schemaBuilder.SetSchemaName("PipeOffsetStorage");

                // Dodaj podatke u sematu, vrednosti se salju forumlarom iz komande
                FieldBuilder fieldOffsetXL = schemaBuilder.AddSimpleField("OffsetXl", typeof(string));
                FieldBuilder fieldOffsetYL = schemaBuilder.AddSimpleField("OffsetYl", typeof(string));
                FieldBuilder fieldOffsetXR = schemaBuilder.AddSimpleField("OffsetXr", typeof(string));
                FieldBuilder fieldOffsetYR = schemaBuilder.AddSimpleField("OffsetYr", typeof(string));
                FieldBuilder fieldPipeSizeTag = schemaBuilder.AddSimpleField("TagField", typeof(string));

                // Finish registers the schema for the session, so later Lookup calls find it.
                schema = schemaBuilder.Finish();
            }

            // Napravimo EXtensibleStorage (dict/listu) u koju upakujemo vrednosti iz forme
            Entity savedData = new Entity(schema);
            // The field names given to Set must match the builder names exactly, or Set throws.
            savedData.Set<string>("OffsetXl", offsetXl.ToString());
            savedData.Set<string>("OffsetYl", offsetYl.ToString());
            savedData.Set<string>("OffsetXr", offsetXr.ToString());
            savedData.Set<string>("OffsetYr", offsetYr.ToString());
            // A null pipeTag is passed straight to Set, unlike the offset values, which call
            // ToString first.
            savedData.Set<string>("TagField", pipeTag);

            //Kreiramo transakciju u koroj sacuvamo u modelu ES
            using (Transaction t = new Transaction(doc, "Save Offsets"))
            {
                t.Start();
                // SetEntity replaces any earlier entity of this schema on the element, so only the
                // latest values are kept.
                doc.ProjectInformation.SetEntity(savedData);
                t.Commit();
            }
        }

        /// <summary>
        /// Stores the branch-tag vertical offset and stacking direction on the project.
        /// </summary>
        public static void SaveGroupTagData(Document doc, string verticalOffset, bool reverse)
        {
            // Proveravamo da li schema vec postoji
            Schema schema = Schema.Lookup(BranchTagDataGuid);
            // Ako schema ne postoji, napravimo novu (tipicno se ovo uradi samo prvi put)
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(BranchTagDataGuid);
                schemaBuilder.SetSchemaName("PipeBranchDataStorage");

                // Dodaj podatke u sematu, vrednosti se salju forumlarom iz komande
                FieldBuilder fieldverticalOffset = schemaBuilder.AddSimpleField("VerticalOffset", typeof(string));
                // Reverse is stored as a real bool, unlike the offsets, which are kept as text.
                FieldBuilder fieldReverse = schemaBuilder.AddSimpleField("Reverse", typeof(bool));
                schema = schemaBuilder.Finish();
            }

            // Napravimo EXtensibleStorage (dict/listu) u koju upakujemo vrednosti iz forme
            Entity savedData = new Entity(schema);
            savedData.Set<string>("VerticalOffset", verticalOffset);
            savedData.Set<bool>("Reverse", reverse);

            //Kreiramo transakciju u koroj sacuvamo u modelu ES
            using (Transaction t = new Transaction(doc, "Save branch tag data"))
            {
                t.Start();
                doc.ProjectInformation.SetEntity(savedData);
                t.Commit();
            }
        }

        /// <summary>
        /// Stores the spacing text for the even-distribution tool.
        /// </summary>
        public static void SaveEvenlyDistData(Document doc, string distance)
        {
            // Proveravamo da li schema vec postoji
            Schema schema = Schema.Lookup(EvenlyDistDataGuid);
            // Ako schema ne postoji, napravimo novu (tipicno se ovo uradi samo prvi put)
            if (schema == null)
            {
                // The field name "evenlyDist" is case-sensitive, and any reader must use the same
                // spelling.
                SchemaBuilder schemaBuilder = new SchemaBuilder(EvenlyDistDataGuid);
                schemaBuilder.SetSchemaName("EvenlyDistDataStorage");

                // Dodaj podatke u sematu, vrednosti se salju forumlarom iz komande
                FieldBuilder fieldEvenlyDist = schemaBuilder.AddSimpleField("evenlyDist", typeof(string));
                schema = schemaBuilder.Finish();
            }

            // Napravimo EXtensibleStorage (dict/listu) u koju upakujemo vrednosti iz forme
            Entity savedData = new Entity(schema);
            savedData.Set<string>("evenlyDist", distance.ToString());

            //Kreiramo transakciju u koroj sacuvamo u modelu ES
            using (Transaction t = new Transaction(doc, "Save Evenly Distance Data"))
            {
                t.Start();
                doc.ProjectInformation.SetEntity(savedData);
                t.Commit();
            }
        }
    }
}
