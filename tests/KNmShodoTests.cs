/*
 * Drives KNmShodo through its own channel against an AppServer opened in-process for each test
 * instance, with providers Empleados and Nomina starting empty. The constructor finds a free
 * loopback port, Connect logs a user in, and the helpers fix the provider to Empleados and share
 * one ownerData field. Restart aborts and reopens the host on the same port, which drops every
 * stored row and leaves existing channels pointing at the dead host. The retry tests use this to
 * check which calls rebuild the connection and replay the login, and which surface the failure as
 * a COMException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmShodoServer;
using Xunit;

namespace KNmShodoBD.Tests
{
    /// <summary>
    /// Every call goes through KNmShodo's own channel to the stand-in server of stubs/, opened
    /// in-process on a free loopback port for each test.
    /// </summary>
    public class KNmShodoTests : IDisposable
    {
        /// <summary>
        /// Test 486 expects a Generic call on a dead channel to fail with a message ending in this
        /// text.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int port;
        private ServiceHost host;
        /// <summary>
        /// Passed by ref to every provider call; AppServer only prints it.
        /// </summary>
        private object ownerData = null;

        public KNmShodoTests()
        {
            // Port 0 lets the system choose a free port, which is read back and released so that
            // AppServer can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Open(port, "Empleados", "Nomina");
        }

        public void Dispose()
        {
            // Abort drops the host at once, together with any open sessions.
            host.Abort();
        }

        private KNmShodo Connect(string user = "ana")
        {
            var shodo = new KNmShodo();
            shodo.Set_Appserver("localhost:" + port, "KNmShodo");
            object dataOut;
            string error;
            // The login result is ignored, so Connect("") returns an instance whose login
            // AppServer refused, which test 497 relies on.
            shodo.ProgramLogin(new object[] { user }, out dataOut, out error);
            return shodo;
        }

        /// <summary>Under Mono the first call on a channel to a restarted host fails with a timeout.</summary>
        private void Restart()
        {
            // A new AppServer instance starts with empty rows, and channels opened before this
            // point are broken.
            host.Abort();
            host = AppServer.Open(port, "Empleados", "Nomina");
        }

        private object ApplyUpdates(KNmShodo shodo, string delta)
        {
            int errorCount;
            return shodo.AS_ApplyUpdates("Empleados", delta, 0, out errorCount, ref ownerData);
        }

        private object GetRecords(KNmShodo shodo, string commandText, ref object parameters, out int recsOut)
        {
            return shodo.AS_GetRecords("Empleados", -1, out recsOut, 0, commandText, ref parameters, ref ownerData);
        }

        private object[] EjecutarSQL(KNmShodo shodo)
        {
            object dataOut;
            string error;
            // AppServer echoes pDataIN into pDataOUT and returns 0 with an empty error.
            Assert.Equal(0, shodo.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal("", error);
            return (object[])dataOut;
        }

        [Fact]
        public void CallBeforeSetAppserverNamesNullReference()
        {
            // With no Set_Appserver call, the call is expected to fail with a COMException that
            // names NullReferenceException.
            var ex = Assert.Throws<COMException>(() => new KNmShodo().AS_GetProviderNames());
            Assert.Contains("NullReferenceException", ex.Message);
        }

        [Fact]
        public void ConnectAndLogIn()
        {
            var shodo = new KNmShodo();
            shodo.Set_Appserver("localhost:" + port, "KNmShodo");
            object dataOut;
            string error;
            Assert.Equal(0, shodo.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal("", error);
            Assert.Equal("ana", ((object[])dataOut)[0]);
        }

        [Fact]
        public void ApplyUpdatesHandsBackNullAsDBNull()
        {
            var shodo = Connect();
            // AppServer returns null, and the caller is expected to get DBNull.Value back;
            // "uno\ndos" splits into two rows, which AS_GetParams counts.
            Assert.Same(DBNull.Value, ApplyUpdates(shodo, "uno\ndos"));
            Assert.Equal(2, shodo.AS_GetParams("Empleados", ref ownerData));
        }

        [Fact]
        public void GetRecordsWithNullCommandTextAndDBNullParamsReturnsEveryRow()
        {
            var shodo = Connect();
            ApplyUpdates(shodo, "uno\ndos\ntres");
            object parameters = DBNull.Value;
            int recsOut;
            // AppServer keeps only the rows that contain every parameter text and the command
            // text, so null and DBNull are expected not to narrow the match.
            Assert.Equal("uno\ndos\ntres", GetRecords(shodo, null, ref parameters, out recsOut));
            Assert.Equal(3, recsOut);
        }

        [Fact]
        public void GetProviderNames()
        {
            Assert.Equal("Empleados,Nomina", Connect().AS_GetProviderNames());
        }

        [Fact]
        public void GetParamsCountsRows()
        {
            var shodo = Connect();
            ApplyUpdates(shodo, "uno");
            Assert.Equal(1, shodo.AS_GetParams("Empleados", ref ownerData));
        }

        [Fact]
        public void DataRequest()
        {
            // AppServer joins the text of each item with commas: "a" and 1 give "a,1".
            Assert.Equal("a,1", Connect().AS_DataRequest("Empleados", new object[] { "a", 1 }));
        }

        [Fact]
        public void RowRequest()
        {
            var shodo = Connect();
            ApplyUpdates(shodo, "uno\ndos");
            // Only "dos" contains "do", so "uno" is left out.
            Assert.Equal("dos", shodo.AS_RowRequest("Empleados", "do", 0, ref ownerData));
        }

        [Fact]
        public void ExecuteRemovesRows()
        {
            var shodo = Connect();
            ApplyUpdates(shodo, "uno\ndos\nuno");
            object parameters = null;
            shodo.AS_Execute("Empleados", "uno", ref parameters, ref ownerData);
            // AS_Execute removes the exact matches of "uno", two of the three rows, and returns
            // that count through Params.
            Assert.Equal(2, parameters);
        }

        [Fact]
        public void Generic()
        {
            object dataOut;
            Assert.Equal(2, Connect().Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // The one-minute window on either side absorbs call latency and clock reading order.
            Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasGoesThrough()
        {
            Connect().ActualizarSalidas("P1");
        }

        [Fact]
        public void AsignaEmpresaGoesThrough()
        {
            Connect().AsignaEmpresa(new object[] { "E1" });
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object dataOut;
            Connect().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "A", "u1", out dataOut);
            // Each program becomes type/user/program?params: "A"+"/"+"u1"+"/"+"P1"+"?"+"x=1".
            Assert.Equal(new object[] { "A/u1/P1?x=1", "A/u1/P2?x=1" }, dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, Connect().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQLGoesThrough()
        {
            Assert.Equal(new object[] { "select 1" }, EjecutarSQL(Connect()));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            var shodo = Connect();
            shodo.Dispose();
            var ex = Assert.Throws<COMException>(() => shodo.AS_GetProviderNames());
            // After Dispose, a call is expected to fail with a COMException naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void LostConnectionIsRebuiltAndLoginReplayedWhereTheCodeRetries()
        {
            var shodo = Connect();

            // shodo's channel is now dead; a fresh Connect stores "uno" on the new host, and
            // GetRecords through shodo can only see it by reconnecting.
            Restart();
            ApplyUpdates(Connect(), "uno");
            object parameters = DBNull.Value;
            int recsOut;
            Assert.Equal("uno", GetRecords(shodo, null, ref parameters, out recsOut));

            Restart();
            // After this restart the store holds only "dos", so a count of 1 shows that the update
            // reached the new host.
            Assert.Same(DBNull.Value, ApplyUpdates(shodo, "dos"));
            Assert.Equal(1, shodo.AS_GetParams("Empleados", ref ownerData));

            Restart();
            // EjecutarSQL is also expected to reconnect after the restart.
            Assert.Equal(new object[] { "select 1" }, EjecutarSQL(shodo));
        }

        [Fact]
        public void LostConnectionIsNotRetriedByGenericNorProgramLogin()
        {
            var shodo = Connect();
            var other = Connect();

            Restart();
            object dataOut;
            // Generic is expected to fail instead of reconnecting.
            var ex = Assert.Throws<COMException>(() => shodo.Generic(new object[] { "a" }, out dataOut));
            Assert.EndsWith(Inactividad, ex.Message);

            string error;
            // ProgramLogin on a dead channel is expected to return 0 with dataOut 0 and a
            // non-empty error text, rather than throwing.
            Assert.Equal(0, other.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void RefusedReplayedLoginEndsInItsErrorText()
        {
            // The empty user is refused at the first login and again when it is replayed after the
            // restart, so the error text is expected to become the exception message.
            var shodo = Connect("");
            Restart();
            object parameters = DBNull.Value;
            int recsOut;
            var ex = Assert.Throws<COMException>(() => GetRecords(shodo, null, ref parameters, out recsOut));
            Assert.Equal("Usuario requerido", ex.Message);
        }

        [Fact]
        public void ServiceFaultEndsInItsReason()
        {
            // "Otro" is not a provider, so Rows throws a FaultException, whose reason is expected
            // as the message.
            var ex = Assert.Throws<COMException>(() => Connect().AS_RowRequest("Otro", "x", 0, ref ownerData));
            Assert.Equal("Proveedor no encontrado: Otro", ex.Message);
        }

        [Fact]
        public void ArgumentsAreShapedForTheContract()
        {
            var shodo = Connect();
            ApplyUpdates(shodo, "uno\ndos");

            object parameters = "d";
            int recsOut;
            // The filters become {"d", ""}: "uno" lacks "d" and "dos" has it, so only "dos"
            // matches; parameters is expected back as "".
            Assert.Equal("dos", GetRecords(shodo, "", ref parameters, out recsOut));
            Assert.Equal("", parameters);

            Assert.Equal("", shodo.AS_DataRequest("Empleados", DBNull.Value));
            // DBNull as Data gives an empty join, while a plain string is expected to throw
            // InvalidCastException directly, not wrapped in a COMException.
            Assert.Throws<InvalidCastException>(() => shodo.AS_DataRequest("Empleados", "a"));

            object dataOut;
            // A string where an array is expected is reported inside a COMException instead.
            var ex = Assert.Throws<COMException>(() => shodo.BuscarPathProgramaArreglo("P1", "", "A", "u1", out dataOut));
            Assert.Contains("InvalidCastException", ex.Message);
        }
    }
}
