/*
 * Exposes a COM-visible object that forwards each call to a WCF service channel and turns failures
 * into COMException for COM callers. Set_Appserver opens the channel from two values, and
 * ProgramLogin sends login data; both store their inputs in fields. When a call fails with a
 * CommunicationException, several methods reconnect through InicializaServer, which replays those
 * stored values, and then send the call once more. So Set_Appserver and ProgramLogin must run
 * before any reconnect can work. Dispose closes or aborts whichever channel is current.
 */
using System;
using Midas;

using System.Runtime.InteropServices;

using KNmMohoeBD.ServiceReference;
using KactusDiscovery;

namespace KNmMohoeBD
{
    /// <summary>
    /// AutoDual makes COM build a dual class interface from the public members, and the ProgId is
    /// the name COM clients use to create the object.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("038D16C7-DBD6-4A49-9A82-FBB97EB62B4E")]
    [ProgId("KNmMohoeBD.KNmMohoe")]
    public class KNmMohoe : IKNmMohoe, Midas.IAppServer, IDisposable
    {
        #region COM+
        /// <summary>
        /// Appended after the exception type name when a call times out or, in the generic methods,
        /// when the connection fails.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The current channel, replaced on each Set_Appserver. It stays null until the first
        /// Set_Appserver, so a service method called earlier throws NullReferenceException, which
        /// the catch-all clauses wrap as a COMException.
        /// </summary>
        private  IKNmMohoeWCF com;
        public KNmMohoe()
        {
            
        }
        /// <summary>
        /// Rebuilds the session: it reopens the channel with the last Set_Appserver values and
        /// replays the last ProgramLogin input. A login result of 1 throws with the server's error
        /// text. A connection failure or timeout during this login makes ProgramLogin return 0, so
        /// no exception arises here and the caller's retry meets the failure instead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror)==1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        public void Set_Appserver(string valueA, string valueB)
            {
                // Kept so InicializaServer can rebuild the channel with the same values after a
                // connection failure.
                g_valueA = valueA;
                g_valueB = valueB;

                // The previous channel, often faulted after a connection failure, is aborted before
                // it is replaced. The new channel is what every later call and any reconnect will use.
                if (com != null)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                com = new ServiceWrapper<IKNmMohoeWCF>(valueA, valueB).Channel;

             }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
          
        }
        /// <summary>
        /// Aborts a faulted channel and closes any other one; Close on a faulted channel would
        /// throw, which is why the state is checked first.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }
             /// <summary>
             /// Login input and the two values below are the shared state for reconnects;
             /// g_data_out and g_Txterror only receive the outputs of a replayed login.
             /// </summary>
             object g_data_in;
             object  g_data_out;
             string  g_Txterror;
              string  g_valueA;
              string  g_valueB;

        #endregion             

        #region AppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            
            // FaultException derives from CommunicationException, so its clause must come first;
            // otherwise a fault raised by the service would trigger a reconnect and a resend.
            try
            {
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a null variant.
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                    return System.DBNull.Value;
                else
                    return aux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // A fault raised by the service is passed on with its message alone, without the
                // type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // The retry runs inside the catch clause, so an exception it throws leaves the
                // method as it is, not wrapped in a COMException.
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                    return System.DBNull.Value;
                else
                    return aux;
            }
            catch (System.TimeoutException ex)
            {
                // A call that timed out may have reached the server and been applied, so it is
                // not sent again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other failure, including a null channel, becomes a COMException whose text
                // is the exception type name followed directly by its message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
           

            if (CommandText == null) CommandText = "";

            // A DBNull Params becomes an empty string, so below it is sent as the one-element
            // array [""]. An object[] is sent as it is, and any other value is wrapped, so 5
            // becomes [5].
            if (Params is DBNull) { Params = ""; }

            object[] aParams;

            if (Params is object[] && !(Params is DBNull))
                aParams = (object[])Params;
            else
            {
                aParams = new Object[1];
                aParams[0] = Params;
            }

            try
            {
                // The array the service returns through the ref parameter is not copied back. The
                // caller's Params is set to an empty string after every successful call, first or
                // retried.
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                 // If the replayed login reports 1, the COMException from InicializaServer leaves
                 // this method unwrapped and no retry happens.
                 InicializaServer();

                 object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                 Params = "";
                 return aux;
            }
            catch (System.TimeoutException)
            {
                 // Unlike the other AppServer methods, a timeout here also leads to a reconnect
                 // and a second send of the same request.
                 InicializaServer();

                 object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                 Params = "";
                 return aux;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        public object AS_DataRequest(string ProviderName, object Data)
        {
            

            // Data must be DBNull or an object[]. The cast sits before the try, so any other value
            // raises InvalidCastException without the COMException wrapping.
            object[] dtData;
            if (!(Data is DBNull))
                dtData = (object[])Data;
            else
            {
                dtData = new Object[1];
                dtData[0] = "";

            }

            try
            {
                return com.AS_DataRequest(ProviderName, dtData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, dtData);
                
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
                
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// On a connection failure this is retried once after a reconnect. A timeout is reported
        /// with the inactivity message and is not resent.
        /// </summary>
        public object AS_GetProviderNames()
        {
            
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData travels by reference, so the service can return a changed value to the
                // COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Unlike the other AppServer methods, a connection failure here is not retried; it is
        /// reported with the exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

                 
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }
        #endregion
    
        #region Metodos Genericos
        /// <summary>
        /// The input is stored before the call, so InicializaServer can replay it later even if
        /// this login fails. The service's value is passed on, and InicializaServer treats 1 as a
        /// failed login. On a connection failure or timeout nothing is thrown: the result is 0,
        /// p_data_out is 0 and p_txtError holds the exception message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataOUT;
                // p_data_in must be an object[]; any other value fails the cast and reaches the
                // last clause, which reports it with only the message.
                int aux = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return aux;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }


        }

        /// <summary>
        /// DBNull input is sent as the one-element array [""]. Any other value must be an object[],
        /// and the cast runs before the try, so a failure there is not wrapped. Connection failures
        /// and timeouts are not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] pDataIN_Ins;
            if (pDataIN is DBNull)
            {
                pDataIN_Ins = new Object[1];
                pDataIN_Ins[0] = "";
            }
            else
                pDataIN_Ins = (object[])pDataIN;

            try
            {
                object[] pDataOUT_Ins;
                int aux = com.Generic(pDataIN_Ins, out pDataOUT_Ins);
                pDataOUT = pDataOUT_Ins;
                return aux;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }


        }


        /// <summary>
        /// This method and the four after it do not reconnect. A connection failure or timeout
        /// becomes a COMException with the type name, two spaces and the inactivity message; other
        /// failures put the exception's message after the two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }


        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// pArrPrograma must be an object[]. The cast is inside the try, so another type is
        /// reported through the last clause, and the service's output array is handed back through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                object[] pDataOUT_Ins;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_Ins);
                pDataOUT = pDataOUT_Ins;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        
        public  int GenerarRMT(object pDataIN)
        {

            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The service's result code is returned unchanged and pStError carries its error text;
        /// this method inspects neither.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] pDataOUT_Ins;
                int aux = com.EjecutarSQL((object[])pDataIN, out pDataOUT_Ins, out pStError);
                pDataOUT = pDataOUT_Ins;
                return aux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A connection failure leads to a reconnect and a single retry with the same
                // statement. A statement that already ran before the failure may run again.
                InicializaServer();

                // The outputs come only from the retried call, because the first call threw before
                // assigning them.
                object[] pDataOUT_Ins;
                int aux = com.EjecutarSQL((object[])pDataIN, out pDataOUT_Ins, out pStError);
                pDataOUT = pDataOUT_Ins;
                return aux;
            }
            catch (System.TimeoutException ex)
            {
                // A statement that timed out may have run on the server, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
    }
}
