/*
 * Reads the large photo column of the first row from the product photo query in three ways:
 * streamed through SqlBytes in 1000-byte chunks, copied in 1000-byte chunks with GetBytes at a
 * moving offset, and fetched whole as a SqlBinary. The bytes are read but not kept, and each
 * buffer is overwritten on every pass.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;

namespace GetMaxOnClient
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            using (SqlConnection con = new SqlConnection("server=.;integrated security=sspi;database=adventureworks"))
            using (SqlCommand cmd = new SqlCommand("select productphotoid, largephoto " +
                           "from Production.ProductPhoto", con))
            using (SqlCommand cmd2 = new SqlCommand(
                                     "select documentid, documentsummary " +
                               "from Production.Document " +
                               "where documentsummary is not null", con)
                   )
            {
                con.Open();
                SqlDataReader reader = cmd.ExecuteReader();

                // With no rows, Main returns here and the using blocks still close the connection.
                if (!reader.Read())
                {
                    return;
                }

                SqlBytes mybytes = reader.GetSqlBytes(1);
                if (!mybytes.IsNull)
                {
                    BinaryReader br = new BinaryReader(mybytes.Stream);
                    byte[] buffer = new byte[1000];
                    int n;
                    do
                    {
                        // The loop stops on the first read shorter than 1000 bytes, so 2500 bytes
                        // take reads of 1000, 1000 and 500.
                        n = br.Read(buffer, 0, 1000);
                    } while (n == 1000);
                }
                if (reader[1] != DBNull.Value)
                {
                    byte[] buffer = new byte[1000];
                    long retval;
                    long startOffset = 0;
                    do
                    {
                        retval = reader.GetBytes(1, startOffset, buffer,
                                        0, 1000);
                        // Advancing by the returned count requests offsets 0, 1000 and 2000 for a
                        // 2500-byte value.
                        startOffset += retval;
                    } while (retval == 1000);
                }
                SqlBinary doctyp;
                doctyp = reader.GetSqlBinary(1);
                if (!doctyp.IsNull)
                {
                    byte[] bytes = new Byte[doctyp.Length];
                    bytes = doctyp.Value;
                }
            }
        }
    }
}
