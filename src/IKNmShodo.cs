/*
 * Declares the COM-visible contract, under a fixed GUID, that KNmShodo implements. It sets the
 * server endpoint, logs in, and declares the extra operations that KNmShodo forwards to the remote
 * service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmShodoBD
{
    [Guid("F09B05CA-C94F-4C12-B613-6550C5856E46"), ComVisible(true)]
    public interface IKNmShodo
    {
        void Set_Appserver(string valueA, string valueB);

        /// <summary>
        /// Returns an int status. KNmShodo treats 1 as a failed login when it reconnects, and then
        /// uses p_txtError as the exception message.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        #region MétodosNoPublicados

        int Generic(object pDataIN, out object pDataOUT);
        
        DateTime BuscarFechaServidor();
       
        void ActualizarSalidas(string pStCodProg);
       
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion
    }
}
