/*
 * Exposes a WCF data service to COM clients: each public method forwards its arguments to the
 * channel held in com and turns WCF failures into a COMException. A client first calls
 * Set_Appserver, which stores the server and port and opens the channel, and then ProgramLogin,
 * which stores the login input. InicializaServer uses those stored values to rebuild the channel
 * and log in again. Most AS_ methods and EjecutarSQL do this once after a communication error, and
 * some also after a timeout, before repeating the call. COM arguments arrive as object and are
 * cast or wrapped into the object[] shapes that the service contract expects.
 */
using System;
using System.Runtime;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ServiceModel;
using DataBridge.ServiceReference;
using System.ServiceModel.Channels;
using KactusDiscovery;
using Midas;

namespace DataBridge
{
    /// <summary>
    /// COM clients create this class by ProgId. AutoDual makes COM build a class interface from all
    /// public members, so adding, removing or reordering public members changes that interface for
    /// early-bound callers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("FC11E32E-90FC-434F-B65B-32BEAA46DAAF"), ProgId("DataBridge.AppServerBridge"), ComVisible(true)]
    public class AppServerBridge : IAppServerBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, which stays null until Set_Appserver runs, so every forwarding
        /// method needs Set_Appserver first. It is cast to IClientChannel to abort it, close it or
        /// read its state.
        /// </summary>
        IDataService com;

        /// <summary>
        /// Fixed text used in place of the exception's own message when communication or timeout
        /// errors are rethrown without a retry, placed after the exception's type name.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Funciones del Appserver
        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object data;
            // Catch order matters. FaultException derives from CommunicationException, so it must
            // come first so that a server fault is reported with its text instead of causing a
            // reconnect. TimeoutException derives from neither.
            try
            {
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a null variant.
                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // Rebuilds the channel, replays the stored login and repeats the call once. The
                // repeated call has no handler of its own, so an exception from it leaves the
                // method as whatever type it is, not as a COMException.
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (TimeoutException e)
            {
                // A timeout gets the same single reconnect and retry as a communication error.
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (Exception objException)
            {
                // Any other error is reported as the exception's full type name followed directly
                // by its message, with no separator, so an InvalidCastException reads
                // System.InvalidCastException then the message text.
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] arrP;
            object data;
            // The contract needs command text and an object[] of parameters. Null text becomes an
            // empty string, and a DBNull parameter value becomes an empty string that is wrapped
            // below.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }


            // An array passes through as it is. Any other value, including the empty string that
            // replaced DBNull, becomes a one-element array, so DBNull reaches the service as an
            // array holding one empty string.
            if (Params is object[] && !(Params is DBNull))
            {
                arrP = (object[])Params;
            }
            else
            {
                arrP = new object[1];
                arrP[0] = Params;
            }
            try
            {
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrP, ref OwnerData);
                // After a successful call the caller's Params is set to an empty string. Whatever
                // the service hands back in arrP is not copied to it.
                Params = "";
                return data;
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // Same single reconnect and retry as AS_ApplyUpdates, reusing the arrP that was
                // already built.
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrP, ref OwnerData);
                Params = "";
                return data;

            }
            catch (TimeoutException e)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrP, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_DataRequest(String ProviderName, object Data)
        {
            object[] arrP;
            // Data must be DBNull or an object[]. DBNull becomes a one-element array holding an
            // empty string, and any other non-array value fails this cast before the try, so it is
            // not turned into a COMException.
            if (!(Data is DBNull))
            {
                arrP = (object[])Data;
            }
            else
            {
                arrP = new object[1];
                arrP[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrP);
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // Here only communication errors get a reconnect and retry. A timeout is reported
                // as its type name plus the fixed Message text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrP);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // Retried once after reconnecting, like AS_DataRequest, and a timeout is not
                // retried.
                return com.AS_GetProviderNames();
            }

            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // OwnerData travels by ref, so the value the service sends back replaces the
                // caller's value, on the retry as well.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // Same pattern as AS_GetParams: a reconnect and retry on communication errors
                // only.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other AS_ methods, a communication error here is not retried. It is
                // rethrown with the exception's own message.
                throw new COMException(e.Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }
        #endregion

        /// <summary>
        /// COM creation by ProgId needs a public parameterless constructor. The channel stays null
        /// until Set_Appserver is called.
        /// </summary>
        public AppServerBridge()
        {
        }

        /// <summary>
        /// Depends on Set_Appserver and ProgramLogin having stored the server, port and login input
        /// first, because it replays exactly those values.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the broken channel and opens a new one. Under the contract's
            // required session mode a new channel means a new session, so the login is replayed
            // next.
            Set_Appserver(g_server, g_port);
            // ProgramLogin reports communication and timeout failures by returning 1 with the text
            // in g_Txterror, so a failed reconnect shows up here as a COMException carrying that
            // text. A server fault still throws from inside ProgramLogin.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Last login input, stored by ProgramLogin so that InicializaServer can replay it. The two
        /// fields after it only receive the outputs of that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_server, g_port;

        /// <summary>
        /// Stores the server and port so InicializaServer can build the channel again after a failure;
        /// each call aborts the previous channel and replaces it.
        /// </summary>
        public void Set_Appserver(String server, String port)
        {
            g_server = server;
            g_port = port;

            // Abort is used rather than Close because after a failure the old channel may be
            // faulted, and Close throws on a faulted channel.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IDataService>(server, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel has to be aborted because Close would throw on it. Otherwise
                // Close ends the session in the normal way.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so InicializaServer replays the caller's
                // latest login input even if this call fails.
                g_data_in = p_data_in;
                // The login input must be an object[]. Any other value fails the cast, and the
                // final catch reports it as a COMException with the message only, without the type
                // name.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int val = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return val;
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // On communication or timeout failures no exception is raised: this returns 1, the
                // failed login's result, with the error text in p_txtError and 0 in p_data_out.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception objException)
            {
                throw new COMException(objException.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull is sent as a one-element array holding an empty string. Any other value must
            // be an object[], and this cast sits before the try, so a failure here is not turned
            // into a COMException.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }
            try
            {
                object[] pDataout;
                int val = com.Generic(pData, out pDataout);
                pDataOUT = pDataout;
                return val;
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, only EjecutarSQL retries. For the other methods a communication or
                // timeout error becomes a COMException holding the type name followed directly by
                // Message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // In this method and those below it, the type name and the text are separated by
                // two spaces.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array value comes back as a COMException
                // that names InvalidCastException.
                object[] pArrPrg = (object[])pArrPrograma;
                object[] pDataout;
                com.BuscarPathProgramaArreglo(pArrPrg, pStParams, pStTipUsua, pStCodUsua, out pDataout);
                pDataOUT = pDataout;
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The int result of the service is returned unchanged, and the caller decides what
                // it means.
                object[] pDatain = (object[])pDataIN;
                return com.GenerarRMT(pDatain);
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same input rule as GenerarRMT: the value must be an object[], and a cast failure
                // is reported through the final catch.
                object[] pDatain = (object[])pDataIN;
                com.AsignaEmpresa(pDatain);
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pDataout;
                int val = com.EjecutarSQL(pData, out pDataout, out pStError);
                pDataOUT = pDataout;
                return val;
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other custom calls, this one reconnects and retries once on
                // communication or timeout errors. It casts pDataIN again for the repeated call,
                // because the variables from the try are out of scope here.
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDataout;
                int val = com.EjecutarSQL(pData, out pDataout, out pStError);
                pDataOUT = pDataout;
                return val;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDataout;
                int val = com.EjecutarSQL(pData, out pDataout, out pStError);
                pDataOUT = pDataout;
                return val;
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }
        public int procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // Same shape as EjecutarSQL but without a retry. A communication or timeout error
                // becomes a COMException made of the type name, two spaces and Message.
                object[] pData = (object[])pDataIn;
                object[] pDataout;
                int val = com.procesar(pData, out pDataout, out pStError);
                pDataOut = pDataout;
                return val;
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }
        public int progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // Follows procesar exactly and forwards to the service's progreso operation.
                object[] pData = (object[])pDataIn;
                object[] pDataout;
                int val = com.progreso(pData, out pDataout, out pStError);
                pDataOut = pDataout;
                return val;
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }
    }

}
