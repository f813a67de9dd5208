// Sustituto de ScriptApplier, la biblioteca del fabricante que aplica los scripts de instalación en
// SQL Server, que no se puede obtener aquí. Crea la base de datos DB_Directory en PostgreSQL por
// medio de Npgsql.
using System;
using Npgsql;

namespace ScriptApplier
{
    public class ScriptApplier
    {
        private const string baseDatos = "DB_Directory";
        private readonly string cadenaConexion;

        public string ErrorDescripcion { get; private set; }

        public ScriptApplier(string server, string user, string password, string database, string exePath)
        {
            NpgsqlConnectionStringBuilder constructor = new NpgsqlConnectionStringBuilder();
            constructor.Host = server;
            constructor.Username = user;
            constructor.Password = password;
            constructor.Database = database;
            cadenaConexion = constructor.ConnectionString;
            ErrorDescripcion = "";
        }

        /// <summary>
        /// Crea la base de datos cuando aún no existe. Devuelve false y deja el mensaje en
        /// ErrorDescripcion ante cualquier falla.
        /// </summary>
        public bool initInstallDB()
        {
            try
            {
                using (NpgsqlConnection conexion = new NpgsqlConnection(cadenaConexion))
                {
                    conexion.Open();
                    using (NpgsqlCommand existe = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @nombre", conexion))
                    {
                        existe.Parameters.AddWithValue("nombre", baseDatos);
                        if (existe.ExecuteScalar() != null)
                        {
                            return true;
                        }
                    }
                    using (NpgsqlCommand crear = new NpgsqlCommand("CREATE DATABASE \"" + baseDatos + "\"", conexion))
                    {
                        crear.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorDescripcion = ex.Message;
                return false;
            }
        }
    }
}
