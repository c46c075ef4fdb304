// Stand-in for EF6's MySQL provider (MySql.Data.EntityFramework), which is not served here. EF6
// refuses raw SQL on a connection whose provider has no DbProviderServices; this one gives a
// manifest token and an empty manifest, which is all Database.SqlQuery and ExecuteSqlCommand need.
// It translates no LINQ or command trees.
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;

namespace MySql.Data.EntityFramework
{
    public class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "MySql";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            throw new NotSupportedException("Only raw SQL is supported.");
        }

        private class MySqlProviderManifest : DbProviderManifest
        {
            public override string NamespaceName
            {
                get { return "MySql"; }
            }

            public override ReadOnlyCollection<PrimitiveType> GetStoreTypes()
            {
                return new ReadOnlyCollection<PrimitiveType>(new PrimitiveType[0]);
            }

            public override ReadOnlyCollection<EdmFunction> GetStoreFunctions()
            {
                return new ReadOnlyCollection<EdmFunction>(new EdmFunction[0]);
            }

            public override ReadOnlyCollection<FacetDescription> GetFacetDescriptions(EdmType edmType)
            {
                return new ReadOnlyCollection<FacetDescription>(new FacetDescription[0]);
            }

            public override TypeUsage GetEdmType(TypeUsage storeType)
            {
                throw new NotSupportedException();
            }

            public override TypeUsage GetStoreType(TypeUsage edmType)
            {
                throw new NotSupportedException();
            }

            protected override System.Xml.XmlReader GetDbInformation(string informationType)
            {
                throw new NotSupportedException();
            }
        }
    }
}
