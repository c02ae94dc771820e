/*
 * Declares the COM-visible interface for channel setup, login and the custom server calls, which
 * AppServerBridge implements. Set_Appserver must run before any other member, because the
 * implementation opens its channel there. Arguments are typed object so that COM variants can pass
 * through, and the implementation casts them to object[].
 */
using System;
using System.Runtime.InteropServices;

namespace DataBridge
{
    [ComVisibleAttribute(true), Guid("10AC1371-B347-447B-8841-48F883054F7D")]
    public interface IAppServerBridge
    {
        void Set_Appserver(String server, String port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int procesar(object pDataIn, out object pDataOut, out string pStError);
        int progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
