/*
 * Walks once through KIgVaria's calls against an application server. It points the object at the
 * host and port arguments and logs in as the user argument. It then picks company EMP01, stores
 * two Clientes rows and reads them back. Last, it calls Generic and EjecutarSQL and disposes the
 * object.
 */
using System;
using KIgVariaBD;

namespace Client
{
    /// <summary>
    /// Does a COM client's part: mono Client.exe host port user.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KIgVaria kig = new KIgVaria();
            // All three arguments are required; with fewer, indexing args throws before any call
            // is made.
            kig.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // A result of 1 means the login was refused, with the reason in error, so the run
            // stops there.
            if (kig.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("ProgramLogin rechazado: " + error);
                return;
            }
            Console.WriteLine("ProgramLogin: " + ((object[])dataOut)[0]);

            kig.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");
            Console.WriteLine("BuscarFechaServidor: " + kig.BuscarFechaServidor());

            int errores, recs;
            // owner and param are passed by reference, so the OwnerData printed after
            // AS_GetRecords is the value that call sent back.
            object owner = "", param = DBNull.Value;
            kig.AS_ApplyUpdates("Clientes", "1;Ana", 0, out errores, ref owner);
            kig.AS_ApplyUpdates("Clientes", "2;Luis", 0, out errores, ref owner);
            Console.WriteLine("AS_ApplyUpdates x2, errores: " + errores);
            object filas = kig.AS_GetRecords("Clientes", -1, out recs, 0, "SELECT * FROM Clientes", ref param, ref owner);
            Console.WriteLine("AS_GetRecords ({0}, OwnerData {1}):\n{2}", recs, owner, filas);
            Console.WriteLine("AS_GetProviderNames: " + kig.AS_GetProviderNames());

            int n = kig.Generic(new object[] { "a", "b" }, out dataOut);
            Console.WriteLine("Generic ({0}): {1}", n, string.Join(",", (object[])dataOut));
            n = kig.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL ({0}): {1}", n, string.Join(",", (object[])dataOut));

            kig.Dispose();
            Console.WriteLine("Dispose");
        }
    }
}
