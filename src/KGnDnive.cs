/*
 * Exposes a COM object that forwards each call to a session-based WCF service channel, adapting
 * COM variants such as DBNull and single values to the object arrays the service contract expects.
 * Set_Appserver must run first to open the channel, and ProgramLogin records its input so that
 * InicializaServer can later reopen the channel to the same server and log in again.
 * AS_ApplyUpdates, AS_GetRecords and EjecutarSQL reconnect and repeat the call once after a
 * communication error or a timeout. AS_DataRequest, AS_GetProviderNames, AS_GetParams and
 * AS_RowRequest do so only after a communication error. Service faults and most other failures are
 * rethrown as COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KGnDniveBD.ServiceReference;

namespace KGnDniveBD
{
    /// <summary>
    /// AutoDual gives COM clients a class interface covering every public member, so the IAppServer
    /// methods, the IKGnDnive methods and Dispose can all be reached through the ProgId. The GUID
    /// and the ProgId fix the registration identity.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [GuidAttribute("FB99F5EB-11B3-43B0-A0E1-1F5C9203AE58")]
    [ProgIdAttribute("KGnDniveBD.KGnDnive")]
    public class KGnDnive : IKGnDnive, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy to the service. It is null until Set_Appserver runs and is replaced each
        /// time Set_Appserver or InicializaServer runs.
        /// </summary>
        private IKGnDniveWCF com;
        /// <summary>
        /// Login input from the last ProgramLogin call, which InicializaServer replays after
        /// reconnecting.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the outputs of the replayed login, and g_Txterror
        /// becomes the COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, which InicializaServer reuses.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// Text shown to the user after the exception type name when a call fails by timeout or
        /// communication error and is not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// No channel exists until Set_Appserver is called. Service calls made before that fail on
        /// the null channel, and the general catch reports them as COMException.
        /// </summary>
        public KGnDnive()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and port, then replays the stored login,
        /// because the contract requires sessions and a new channel starts a new session. A return
        /// of 1 from ProgramLogin counts as failure and is raised with the returned error text. A
        /// communication error or timeout during the replay makes ProgramLogin return 0, so nothing
        /// is raised here and the caller goes on to its repeated call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Opens the channel that every other method uses, so it has to run first; ServiceWrapper
        /// builds the proxy from the server and port.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Aborts the channel it replaces, which may be faulted, and the stored values let
            // InicializaServer rebuild it the same way.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKGnDniveWCF>(pStServidor, pStPuerto).Channel;
        }
        /// <summary>
        /// Forwards a Midas delta to the service, and ErrorCount and OwnerData come back from the
        /// service call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Retorno;
            try
            {
                Retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is swapped for DBNull.Value so that the COM caller receives a Null
                // variant rather than Empty.
                if (Retorno == null) Retorno = DBNull.Value;
                return Retorno;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the next one. Otherwise a fault reported by the service would trigger a
                // reconnect and a repeated call instead of surfacing its message.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and repeats the call once. The repeat runs outside the
                // try, so a second failure reaches the caller as its own exception type and not as
                // a COMException.
                InicializaServer();
                Retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Retorno == null) Retorno = DBNull.Value;
                return Retorno;
            }
            catch (TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so it needs its own catch; it
                // gets the same reconnect and repeat.
                InicializaServer();
                Retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Retorno == null) Retorno = DBNull.Value;
                return Retorno;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Adapts the COM arguments to the contract, which takes CommandText as a string and Params
        /// as an object[] passed by reference.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params is sent as an empty string, which the next step wraps. DBNull
            // becomes { "" }, a single value such as 5 becomes { 5 }, and an existing object[] is
            // passed unchanged.
            if (Params is DBNull)
                Params = "";
            object[] temp;
            if (!(Params is object[]))
            {
                temp = new object[1];
                temp[0] = Params;
            }
            else
                temp = (object[])Params;

            object Retorno;
            try
            {
                Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref temp, ref OwnerData);
                // The caller receives the parameters the service returned in temp.
                Params = temp;
                return Retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect and repeat as AS_ApplyUpdates, and Params again receives
                // the array the service returns.
                InicializaServer();
                Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref temp, ref OwnerData);
                Params = temp;
                return Retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref temp, ref OwnerData);
                Params = temp;
                return Retorno;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull must already be an object[], cast before the try. DBNull is
        /// sent as a one-element array holding an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] temp;
            if (!(Data is DBNull))
            {
                temp = (object[])Data;
            }
            else
            {
                temp = new object[1];
                temp[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, temp);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication error leads to a reconnect and repeat in this method.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, temp);
            }
            catch (TimeoutException Ex)
            {
                // A timeout is not retried: the caller gets the type name followed directly by the
                // session message.
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats once. As in AS_GetParams and AS_RowRequest, a timeout is
                // reported rather than retried.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other Midas methods, no failure here leads to a reconnect, and a
        /// communication error is reported with its own message. Params and OwnerData return
        /// whatever the service sent back.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code, and InicializaServer treats 1 as a failed login.
        /// Communication errors and timeouts do not throw; they yield 0, an output of 0 and the
        /// exception message. Service faults and other errors become COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so that InicializaServer can replay this login later,
                // even when this call fails.
                g_data_in = p_data_in;
                object[] vector_in = (object[])p_data_in;
                object[] vector_out;
                int Retorno;
                Retorno = com.ProgramLogin(vector_in, out vector_out, out p_txtError);
                p_data_out = vector_out;
                return Retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Returning 0 instead of throwing lets InicializaServer pass back to its caller's
                // repeated call when the replayed login cannot reach the server.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        /// <summary>
        /// A DBNull input is sent as a one-element array holding an empty string, and anything else
        /// must be an object[]. There is no reconnect: a communication error or a timeout is
        /// reported with the session message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Temp;
            int Retorno;
            if (pDataIN is DBNull)
            {
                Temp = new object[1];
                Temp[0] = "";
            }
            else
            {
                Temp = (object[])pDataIN;
            }
            try
            {
                object[] vector_out;
                Retorno = com.Generic(Temp, out vector_out);
                pDataOUT = vector_out;
                return Retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// This method and every one after it in the class, except EjecutarSQL, never reconnect.
        /// Communication errors and timeouts become COMException carrying the type name and the
        /// session message, separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }


        /// <summary>
        /// The program list must arrive as an object[]. The cast is inside the try, so an invalid
        /// cast is reported as COMException like a service error.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] Progs = (object[])pArrPrograma;
                object[] Temp;
                com.BuscarPathProgramaArreglo(Progs, pStParams, pStTipUsua, pStCodUsua, out Temp);
                pDataOUT = Temp;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// Sends the object[] request to the service and returns its result code, with the output
        /// array and the error text the service sends back. Like AS_ApplyUpdates, it reconnects and
        /// repeats once after a communication error or a timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] vector_in = (object[])pDataIN;
                object[] vector_out;
                int Retorno;
                Retorno = com.EjecutarSQL(vector_in, out vector_out, out pStError);
                pDataOUT = vector_out;
                return Retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast and the locals are repeated because the ones declared in the try block
                // are out of scope here.
                object[] vector_in = (object[])pDataIN;
                object[] vector_out;
                int Retorno;
                Retorno = com.EjecutarSQL(vector_in, out vector_out, out pStError);
                pDataOUT = vector_out;
                return Retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] vector_in = (object[])pDataIN;
                object[] vector_out;
                int Retorno;
                Retorno = com.EjecutarSQL(vector_in, out vector_out, out pStError);
                pDataOUT = vector_out;
                return Retorno;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Releases the channel if one was opened. A faulted channel is aborted because Close on a
        /// faulted WCF channel throws; a channel in any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    }
}
