using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using DataBridge;
using DataBridge.Stubs;
using Midas;
using Xunit;

namespace DataBridge.Tests
{
    /// <summary>
    /// Drives AppServerBridge as the desktop client does, against the stand-in service hosted
    /// in-process on a free loopback port.
    /// </summary>
    public class AppServerBridgeTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly AppServerBridge bridge = new AppServerBridge();
        readonly IAppServer appServer;
        object ownerData;

        public AppServerBridgeTests()
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped so the
            // service host can take that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = DataService.Start(port);
            appServer = bridge;
            // Only the address is set here; logging in is left to each test.
            bridge.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            bridge.Dispose();
            // Abort closes the host at once without waiting for open sessions to end.
            host.Abort();
        }

        int Login(string user, out object dataOut, out string error)
        {
            return bridge.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        /// <summary>
        /// Aborting the host ends the bridge's session; the new host starts with no logged-in
        /// session, while the static records stay.
        /// </summary>
        void DropSession()
        {
            host.Abort();
            host = DataService.Start(port);
        }

        object Apply(string provider, string delta)
        {
            int errorCount;
            return appServer.AS_ApplyUpdates(provider, delta, -1, out errorCount, ref ownerData);
        }

        object GetRecords(string provider, object parameters, out int recsOut)
        {
            return appServer.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheErrorText()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("No user given", error);
        }

        [Fact]
        public void GetRecordsWrapsAScalarParamsAndAcceptsNullAndDBNull()
        {
            Login();
            Apply("Filtered", "1;Ana\n2;Luis");
            int recsOut;
            Assert.Equal("2;Luis", GetRecords("Filtered", "Luis", out recsOut));
            Assert.Equal(1, recsOut);
            Assert.Equal("1;Ana\n2;Luis", GetRecords("Filtered", DBNull.Value, out recsOut));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void ApplyUpdatesStoresRecordsAndReturnsDBNull()
        {
            Login();
            Assert.Same(DBNull.Value, Apply("Applied", "1;Ana"));
            int recsOut;
            Assert.Equal("1;Ana", GetRecords("Applied", DBNull.Value, out recsOut));
        }

        [Fact]
        public void ProviderRequestsReachTheProvider()
        {
            Login();
            Apply("Requested", "1;Ana\n2;Luis");
            Assert.Contains("Requested", ((string)appServer.AS_GetProviderNames()).Split(','));
            Assert.Equal(2, appServer.AS_GetParams("Requested", ref ownerData));
            Assert.Equal("2;Luis", appServer.AS_RowRequest("Requested", 1, 0, ref ownerData));
            Assert.Equal("Requested,", appServer.AS_DataRequest("Requested", DBNull.Value));
        }

        [Fact]
        public void ExecuteRemovesRecordsAndReturnsTheCount()
        {
            Login();
            Apply("Executed", "1;Ana\n2;Luis\n3;Ana");
            object parameters = null;
            appServer.AS_Execute("Executed", "Ana", ref parameters, ref ownerData);
            // "Ana" is found in "1;Ana" and "3;Ana", so both are removed, the count 2 comes back
            // in parameters and one record remains.
            Assert.Equal(2, parameters);
            Assert.Equal(1, appServer.AS_GetParams("Executed", ref ownerData));
        }

        [Fact]
        public void GenericSendsDBNullAsOneEmptyString()
        {
            Login();
            object dataOut;
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            Assert.Equal(2, bridge.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "b", "a" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            Login();
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresaShowsInTheProgramPaths()
        {
            Login();
            bridge.AsignaEmpresa(new object[] { "E1" });
            object paths;
            bridge.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "ana", out paths);
            Assert.Equal(new object[] { "E1/A/ana/P1", "E1/A/ana/P2" }, (object[])paths);
        }

        [Fact]
        public void ActualizarSalidasAndGenerarRMT()
        {
            Login();
            bridge.ActualizarSalidas("P1");
            Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLReturnsTheResultOrTheError()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("No SQL text given", error);
        }

        [Fact]
        public void ProgresoCountsUpToAHundred()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.procesar(new object[] { "cierre" }, out dataOut, out error));
            object[] id = (object[])dataOut;
            // Each progreso call adds 50 to the counter and caps it at 100: 0 becomes 50, then
            // 100, then it stays at 100.
            foreach (int percent in new[] { 50, 100, 100 })
            {
                Assert.Equal(0, bridge.progreso(id, out dataOut, out error));
                Assert.Equal(percent, ((object[])dataOut)[0]);
            }
        }

        [Fact]
        public void CallsAfterDisposeFail()
        {
            Login();
            bridge.Dispose();
            // After Dispose the bridge is expected to raise COMException instead of reaching the
            // server.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }

        [Fact]
        public void ServerFaultBecomesCOMExceptionWithItsMessage()
        {
            Login();
            int recsOut;
            COMException e = Assert.Throws<COMException>(() => GetRecords("Missing", DBNull.Value, out recsOut));
            Assert.Contains("Unknown provider Missing", e.Message);
            Assert.Throws<COMException>(() => bridge.ActualizarSalidas(""));
        }

        [Fact]
        public void GetRecordsAndEjecutarSQLReconnectAndLogInAgain()
        {
            Login();
            Apply("Reconnected", "1;Ana");
            DropSession();
            int recsOut;
            Assert.Equal("1;Ana", GetRecords("Reconnected", DBNull.Value, out recsOut));
            DropSession();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        }

        [Fact]
        public void ExecuteAndBuscarFechaServidorDoNotReconnect()
        {
            Login();
            Apply("Dropped", "1;Ana");
            DropSession();
            object parameters = null;
            Assert.Throws<COMException>(() => appServer.AS_Execute("Dropped", "Ana", ref parameters, ref ownerData));
            // After the failed AS_Execute, the address is set again and a new login made, so the
            // second drop cuts a session that was working.
            bridge.Set_Appserver("127.0.0.1", port.ToString());
            Login();
            DropSession();
            COMException e = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
        }

        [Fact]
        public void ProgramLoginAgainstAStoppedServerReturnsTheErrorText()
        {
            Login();
            host.Abort();
            object dataOut;
            string error;
            // With the host aborted and not restarted, a failed login is expected as return value
            // 1 with error text, not as an exception.
            Assert.Equal(1, Login("ana", out dataOut, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
