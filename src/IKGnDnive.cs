/*
 * Declares the COM-visible interface, under a fixed GUID, for the component's operations outside
 * the Midas app-server set. KGnDnive implements each method by turning COM variants into object
 * arrays and forwarding the call to the WCF service channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnDniveBD
{
    [ComVisible(true)]
    [Guid("A22742F2-356D-4F9C-8E21-8A6F06D6E520")]
    public interface IKGnDnive
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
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
