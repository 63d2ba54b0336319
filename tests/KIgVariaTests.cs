/*
 * Tests KIgVaria end to end against the in-memory application server, hosted in a static field on
 * a fixed port and shared by every test. Connect makes a client, records it so Dispose can release
 * it after the test, points it at the host and logs in unless the user is null. The server's rows
 * and program exits are static, so tests use their own provider names or check with Contains. Drop
 * aborts and reopens the host to cut the link, and the last tests check how KIgVaria reacts:
 * logging in again and retrying, or raising the failure as a COMException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KIgVariaBD.Tests
{
    /// <summary>
    /// Each test drives a KIgVaria connected to the stand-in application server hosted here, and
    /// disposes it afterwards: the host takes only a few sessions at once.
    /// </summary>
    public class KIgVariaTests : IDisposable
    {
        /// <summary>
        /// The static host and every client use this port, so it must be free when the tests start.
        /// </summary>
        private const int Port = 8610;
        /// <summary>
        /// Text expected right after the TimeoutException type name when a dropped link is not
        /// retried.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Opened when the class is first used; only Drop replaces it.
        /// </summary>
        private static ServiceHost host = KIgVariaService.Open(Port);
        private readonly List<KIgVaria> clients = new List<KIgVaria>();

        /// <summary>
        /// With a null user the client is connected but not logged in, so the server faults every
        /// call except ProgramLogin.
        /// </summary>
        private KIgVaria Connect(string user = "ana")
        {
            KIgVaria kig = new KIgVaria();
            clients.Add(kig);
            kig.Set_Appserver("localhost", Port.ToString());
            object dataOut;
            string error;
            if (user != null)
            {
                // The result is not checked; a refused login shows up only in later calls.
                kig.ProgramLogin(new object[] { user }, out dataOut, out error);
            }
            return kig;
        }

        public void Dispose()
        {
            // xUnit calls this after each test, since it creates a new instance of the class per
            // test.
            clients.ForEach(kig => kig.Dispose());
        }

        /// <summary>
        /// Aborts the host and opens it again on the same port, so that the next call of each
        /// connected client finds its link dropped.
        /// </summary>
        private static void Drop()
        {
            // Abort drops the open sessions at once; the new host on the same port starts sessions
            // with no user but keeps the static rows.
            host.Abort();
            host = KIgVariaService.Open(Port);
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheRefusal()
        {
            KIgVaria kig = Connect(null);
            object dataOut;
            string error;
            Assert.Equal(0, kig.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);

            // An empty user is refused with code 1 before the session's user is changed.
            Assert.Equal(1, kig.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Se necesita un usuario para ingresar", error);
        }

        [Fact]
        public void GetRecordsReturnsTheRowsAndSendsParamsAsAnArray()
        {
            KIgVaria kig = Connect();
            int count;
            object owner = "", param = DBNull.Value;
            kig.AS_ApplyUpdates("Registros", "1;Ana", 0, out count, ref owner);
            kig.AS_ApplyUpdates("Registros", "2;Luis", 0, out count, ref owner);

            // Count -1 is not positive, so every stored row comes back joined by newlines.
            // OwnerData is CommandText and the Params items joined by |, and the bare trailing |
            // shows DBNull arrived as a one-item array with empty text.
            Assert.Equal("1;Ana\n2;Luis", kig.AS_GetRecords("Registros", -1, out count, 0, "SELECT", ref param, ref owner));
            Assert.Equal(2, count);
            Assert.Equal("SELECT|", owner);
            // param is expected to come back as an empty string, whatever was sent.
            Assert.Equal("", param);

            // With Count 1 the server takes only the first row, and the 5 appears after the | in
            // OwnerData.
            param = 5;
            kig.AS_GetRecords("Registros", 1, out count, 0, "SELECT", ref param, ref owner);
            Assert.Equal(1, count);
            Assert.Equal("SELECT|5", owner);
            Assert.Equal("", param);
        }

        [Fact]
        public void ApplyUpdatesTurnsTheNullResultIntoDBNull()
        {
            int errors;
            object owner = "";
            // The server returns null here; the caller is expected to see DBNull.Value.
            Assert.Equal(DBNull.Value, Connect().AS_ApplyUpdates("Cambios", "1;Ana", 0, out errors, ref owner));
            Assert.Equal(0, errors);
        }

        [Fact]
        public void DataRequestForwardsAnArrayAndDBNullAsEmpty()
        {
            KIgVaria kig = Connect();
            Assert.Equal("a|b", kig.AS_DataRequest("Datos", new object[] { "a", "b" }));
            Assert.Equal("", kig.AS_DataRequest("Datos", DBNull.Value));
        }

        [Fact]
        public void ProviderNamesParamsAndRowComeFromTheStoredRows()
        {
            KIgVaria kig = Connect();
            int errors;
            object owner = "";
            kig.AS_ApplyUpdates("Proveedor", "fila 0", 0, out errors, ref owner);
            kig.AS_ApplyUpdates("Proveedor", "fila 1", 0, out errors, ref owner);

            // Other tests add providers to the shared Rows, so only membership is checked.
            Assert.Contains("Proveedor", ((string)kig.AS_GetProviderNames()).Split('|'));
            // AS_GetParams gives the provider's row count, and AS_RowRequest indexes rows from
            // zero, so 1 is the second row stored.
            Assert.Equal(2, kig.AS_GetParams("Proveedor", ref owner));
            Assert.Equal("fila 1", kig.AS_RowRequest("Proveedor", 1, 0, ref owner));
        }

        [Fact]
        public void ExecuteReturnsOwnerData()
        {
            object param = 5, owner = "";
            Connect().AS_Execute("Ejecutar", "UPDATE", ref param, ref owner);
            Assert.Equal("UPDATE|5", owner);
        }

        [Fact]
        public void GenericReturnsDataAndCount()
        {
            KIgVaria kig = Connect();
            object dataOut;
            Assert.Equal(2, kig.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, dataOut);
            // DBNull input is expected to become a one-item array holding an empty string, which
            // the server echoes and counts as 1.
            Assert.Equal(1, kig.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerTime()
        {
            // Client and server share this machine's clock; a minute either way allows for call
            // latency.
            Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Connect().ActualizarSalidas("PRG01");
            // Salidas is static in this same process, so the test reads what the server stored
            // directly.
            Assert.Contains("PRG01", KIgVariaService.Salidas);
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathForEachProgram()
        {
            object dataOut;
            Connect().BuscarPathProgramaArreglo(new object[] { "nomina", "caja" }, "/p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina.exe /p", "caja.exe /p" }, dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServerCount()
        {
            Assert.Equal(3, Connect().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLRunsAsTheSessionUserAndCompany()
        {
            KIgVaria kig = Connect("luis");
            // The company is kept in the server session beside the user from Connect; EjecutarSQL
            // returns user, company and SQL in that order.
            kig.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            string error;
            Assert.Equal(0, kig.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis", "EMP01", "SELECT 1" }, dataOut);

            Assert.Equal(1, kig.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("El texto SQL esta vacio", error);
        }

        [Fact]
        public void DisposeAndSetAppserverReleaseTheChannel()
        {
            KIgVaria kig = Connect();
            kig.Dispose();
            Assert.Throws<COMException>(() => kig.GenerarRMT(new object[] { 1 }));

            // The host takes only a few sessions at once, so channels left open would stall the login.
            object dataOut;
            string error;
            // Wait returns false if the login takes over 30 seconds, failing the test instead of
            // blocking the run.
            Assert.True(System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 12; i++)
                {
                    kig.Set_Appserver("localhost", Port.ToString());
                }
                return kig.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            }).Wait(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void ServiceFaultsReachTheCallerAsCOMException()
        {
            KIgVaria kig = Connect(null);
            // The server's FaultException is expected to reach the caller as a COMException with
            // the same message.
            Assert.Equal("Debe ingresar primero con ProgramLogin", Assert.Throws<COMException>(() => kig.BuscarFechaServidor()).Message);

            object param = "", owner = "";
            Assert.Equal("El comando esta vacio", Assert.Throws<COMException>(() => Connect().AS_Execute("Ejecutar", "", ref param, ref owner)).Message);
        }

        [Fact]
        public void NonArrayInputNamesInvalidCastException()
        {
            object dataOut;
            string error;
            // A string is passed where an object array belongs; the COMException message is
            // expected to name InvalidCastException.
            COMException ex = Assert.Throws<COMException>(() => Connect().EjecutarSQL("SELECT 1", out dataOut, out error));
            Assert.Contains(typeof(InvalidCastException).FullName, ex.Message);
        }

        [Fact]
        public void DroppedLinkRetriesAfterLoggingInAgain()
        {
            int count;
            object owner = "", param = DBNull.Value, dataOut;
            string error;
            KIgVaria kig = Connect();
            Drop();
            // The new server session has no user, so this succeeds only if the client logs in
            // again before retrying; the null result comes back as DBNull.
            Assert.Equal(DBNull.Value, kig.AS_ApplyUpdates("Caida", "fila", 0, out count, ref owner));

            kig = Connect();
            Drop();
            // Count 0 is not positive, so every Caida row is returned; the row stored above lives
            // in the static Rows and survives the drop.
            Assert.Equal("fila", kig.AS_GetRecords("Caida", 0, out count, 0, "", ref param, ref owner));

            kig = Connect("luis");
            Drop();
            // The first item shows that the repeated login used luis, the user of this client's
            // last login.
            Assert.Equal(0, kig.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("luis", ((object[])dataOut)[0]);
        }

        [Fact]
        public void DroppedLinkWithoutRetry()
        {
            KIgVaria kig = Connect();
            Drop();
            object dataOut;
            // Generic is expected to fail instead, with the TimeoutException type name followed
            // directly by the inactivity text.
            Assert.Equal(typeof(TimeoutException).FullName + Inactividad, Assert.Throws<COMException>(() => kig.Generic(new object[] { "a" }, out dataOut)).Message);

            kig = Connect();
            Drop();
            string error;
            // Over a dropped link ProgramLogin is expected to still return 0, but with a non-empty
            // error.
            Assert.Equal(0, kig.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void DroppedLinkWithRefusedLoginThrowsItsError()
        {
            KIgVaria kig = Connect();
            object dataOut, owner = "", param = DBNull.Value;
            string error;
            // The refusal leaves the server session's user as ana, so calls before the drop would
            // still pass.
            kig.ProgramLogin(new object[] { "" }, out dataOut, out error);
            Drop();
            int count;
            // The expected message is the refusal for an empty user, the login this client tried
            // last.
            Assert.Equal("Se necesita un usuario para ingresar", Assert.Throws<COMException>(() => kig.AS_GetRecords("Caida", 0, out count, 0, "", ref param, ref owner)).Message);
        }
    }
}
