/*
 * Declares the COM-visible contract that KIgVaria implements. Set_Appserver picks the service
 * endpoint and ProgramLogin logs in. Most other calls take untyped object values, which the
 * implementation casts to object arrays, and return status codes or out parameters.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KIgVariaBD
{
    [ComVisible(true), Guid("C0B584C2-F508-4CEC-A550-E5D181909CF8")]
    public interface IKIgVaria
    {
        void Set_Appserver(string server, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN); 

        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError); 
    }
}
