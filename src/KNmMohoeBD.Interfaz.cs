/*
 * Declares the COM-visible interface for the session and generic calls of KNmMohoe, which
 * implements each member by forwarding it to the service channel.
 */
using System;
using Midas;

using System.Runtime.InteropServices;

namespace KNmMohoeBD
{
    [ComVisible(true)]
    [Guid("01BA2A60-6874-4525-B971-1A74914CB4FD")]
    public interface IKNmMohoe
    {
        //Metodos para inicialar el Server Dinamico
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Must follow Set_Appserver; its input is kept for replay when KNmMohoe reconnects.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

   
}
