/*
 * Exposes a COM-visible wrapper that forwards every IKIgVaria and Midas.IAppServer call to a WCF
 * service whose contract requires a session, through the channel held in com. Set_Appserver must
 * run first to build the channel. ProgramLogin stores its input so InicializaServer can rebuild
 * the channel and log in again with the same data. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL
 * reconnect and retry once on lost communication or timeout. The other data-packet calls, except
 * AS_Execute, retry only on lost communication, and the remaining calls wrap every failure in a
 * COMException. Dispose closes the channel, or aborts it when it has faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KIgVariaBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KIgVariaBD.KIgVaria"), Guid("31555A1B-FFC4-4B71-91EE-F77B739C913F")]
    public class KIgVaria : IKIgVaria, Midas.IAppServer, IDisposable
    {
        // La Interface de WCF
        private ServiceReference.IKIgVariaWCF com;
         /// <summary>
         /// Text appended after the exception type name when a timeout or lost connection is not
         /// retried. For example, a timeout in AS_DataRequest raises a COMException whose message
         /// is "System.TimeoutException" followed directly by this text.
         /// </summary>
         private String Message="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        // Variables generales
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; g_Txterror becomes the COMException text when
        /// that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can reopen the same server and port.
        /// </summary>
        private string g_server, g_port;
        //--------------------------------
        #region Inicializa COM +
        private void InicializaServer()
        {
            // Replaces the failed channel with a new one, and the login that follows is replayed
            // because the contract requires a session.
            Set_Appserver(g_server, g_port);
            // A return of 1 from the service is treated as a login failure. A lost connection or
            // timeout inside ProgramLogin returns 0 instead, so it does not throw here, and the
            // caller's retry goes ahead on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #endregion

        #region IAppServer Members (The Core Data Packets Interface)

        /// <summary>
        /// The client sends the changes to the appserver, which forwards them
        /// to the service and returns the result.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it must be caught first; in
            // the other order, service faults would take the reconnect path.
            try
            {
                object S = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is mapped to DBNull.Value so the COM caller receives a null
                // variant rather than a null reference.
                if (S == null)
                    return System.DBNull.Value;

                return S;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once. If InicializaServer or the retry throws, that
                // exception leaves the method unwrapped, because an exception raised inside a
                // catch block is not handled by the sibling catch clauses.
                InicializaServer();
                object S = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (S == null)
                    return System.DBNull.Value;

                return S;
            }
            catch (System.TimeoutException)
            {
                // Timeouts get the same single reconnect and retry as lost communication.
                InicializaServer();
                object S = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (S == null)
                    return System.DBNull.Value;

                return S;
            }
            catch (Exception ex)
            {
                // Any other failure becomes a COMException whose text is the full type name joined
                // directly to the message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// AS_GetRecords retrieves all data for the provider named.
        /// </summary>
        public object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service takes a string command and an object array, so the inputs are normalized
            // first; a null CommandText becomes an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull value becomes "" and then takes the else branch below, so the service
            // receives { "" }.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] d;
            // An array is passed through as it is. Any other value, including null, is wrapped;
            // for example, Params = 5 gives d = { 5 }.
            if (Params is object[] && !(Params is System.DBNull))
            {
                d = (object[])Params;
            }
            else
            {
                d = new object[1];
                d[0] = Params;
            }
            try
            {
                object LS;
                // d is passed by ref, but the array the service returns is not copied back; after
                // each successful call the caller's Params is reset to "".
                LS = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d, ref OwnerData);
                Params = "";
                return LS;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reuses the already normalized d, so the retry sends exactly what the first
                // attempt sent.
                InicializaServer();
                object LS;
                LS = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d, ref OwnerData);
                Params = "";
                return LS;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object LS;
                LS = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d, ref OwnerData);
                Params = "";
                return LS;
            }
            catch (Exception e1)
            {
                throw new COMException(e1.GetType().FullName + e1.Message);
            }
        }

        /// <summary>
        /// A generic data packet request method similar to GetRecords, only much
        /// more flexible.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] d;
            // Any value other than DBNull is cast to an array, and DBNull becomes { "" }. The cast
            // sits outside the try, so a value that is not an array throws InvalidCastException
            // without being wrapped.
            if (!(Data is System.DBNull))
                d = (object[])Data;
            else
            {
                d = new object[1];
                d[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Only lost communication triggers a reconnect here; a timeout is reported to the
                // caller with the inactivity text instead.
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (System.TimeoutException e1)
            {
                throw new COMException(e1.GetType().FullName + Message);
            }
            catch (Exception e1)
            {
                throw new COMException(e1.GetType().FullName + e1.Message);
            }
        }

        /// <summary>
        /// Lists the provider names that exist in the appserver.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once; as in AS_DataRequest, timeouts are not retried.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e1)
            {
                throw new COMException(e1.GetType().FullName + Message);
            }
            catch (Exception e1)
            {
                throw new COMException(e1.GetType().FullName + e1.Message);
            }
        }

        /// <summary>
        /// This is the method that the client dataset calls to refresh the
        /// params of the provider.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single reconnect and retry. OwnerData is passed by ref again, so the retry
                // sends whatever the failed attempt left in it.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e1)
            {
                throw new COMException(e1.GetType().FullName + Message);
            }
            catch (Exception e1)
            {
                throw new COMException(e1.GetType().FullName + e1.Message);
            }
        }

        /// <summary>
        /// AS_RowRequest returns the data for a particular row in the query.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, Int32 RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Row and RequestType are sent unchanged on the retry after the reconnect.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e1)
            {
                throw new COMException(e1.GetType().FullName + Message);
            }
            catch (Exception e1)
            {
                throw new COMException(e1.GetType().FullName + e1.Message);
            }
        }

        /// <summary>
        /// Execute is used to execute a command that doesn't return records.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e3)
            {
                // This method never reconnects; lost communication is reported with the
                // exception's own message.
                throw new COMException(e3.Message);
            }
            catch (System.TimeoutException e1)
            {
                throw new COMException(e1.GetType().FullName + Message);
            }
            catch (Exception e1)
            {
                throw new COMException(e1.GetType().FullName + e1.Message);
            }
        }

        #endregion

        /// <summary>
        /// Leaves com null. Until Set_Appserver runs, each forwarding call fails on the null
        /// channel, and the catch-all clause reports that as a COMException.
        /// </summary>
        public KIgVaria() { }

        /// <summary>
        /// Each call aborts the old channel, if any, and opens a new one.
        /// The settings are stored for InicializaServer.
        /// </summary>
        public void Set_Appserver(string server, string port)
        {
            // Stored before the channel is built so that InicializaServer reuses the same
            // endpoint.
            g_server = server;
            g_port = port;
            // Abort drops the old channel at once without a closing exchange, which also works
            // when the channel is already faulted.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The typed channel comes from ServiceWrapper built on server and port;
            // InicializaServer pairs this call with a new ProgramLogin.
            com = new ServiceWrapper<KIgVariaBD.ServiceReference.IKIgVariaWCF>(server, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public int ProgramLogin(object p_data_in, out object p_data_out,out string p_txtError)
        {
            try
            {
                object[] data_pIN, data_pOUT;
                // Saved before the call, so InicializaServer replays this exact input even when
                // this login fails.
                g_data_in = p_data_in;

                // The input must be an object array. Any other type throws InvalidCastException,
                // which the last catch rethrows as a COMException carrying only the message.
                data_pIN = (object[])p_data_in;

                int data;
                // The service result is returned unchanged, and InicializaServer treats 1 as
                // failure.
                data = com.ProgramLogin(data_pIN, out  data_pOUT, out p_txtError);
                p_data_out = data_pOUT;
                
                return data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Lost communication and timeouts do not throw here. The method returns 0, sets
                // the out data to a boxed 0 rather than an array, and puts the exception message
                // in p_txtError.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datapIN;
            // DBNull becomes { "" }, and any other value is cast to an array outside the try.
            if (pDataIN is DBNull)
            {
                datapIN = new object[1];
                datapIN[0] = "";
            }
            else
                datapIN = (object[])pDataIN;

            try
            {
                object[] DatapOUT;

                int dataOUT;
                // There is no retry here; lost communication and timeouts both surface as a
                // COMException with the inactivity text.
                dataOUT = com.Generic(datapIN, out DatapOUT);

                pDataOUT = DatapOUT;
                return dataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

         /// <summary>
        /// Buscar la fecha del Servidor
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Failures are reported as the type name, two spaces, then the text; for example,
                // a timeout gives "System.TimeoutException  " followed by Message.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Sends only the program code, and the service produces no result; failures are
                // wrapped as in BuscarFechaServidor.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Buscar el Path del Programa
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,String pStTipUsua,String pStCodUsua,out object pDataOUT)
        {
            object[] dataIN, dataOUT;
            try
            {
                // The cast is inside the try, so a value that is not an array becomes a
                // COMException naming InvalidCastException.
                dataIN = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(dataIN, pStParams, pStTipUsua, pStCodUsua,out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Generar RMT
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {
            object[] dataIN;
          
            try
            {
                dataIN = (object[])pDataIN;
                // The status comes straight from the service and is returned with no reconnect.
                return com.GenerarRMT(dataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region Asignar Empresa
        /// <summary>
        /// Asigna la empresa en el Main
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            object[] dataIN;            
            
            try
            {    
                // As in GenerarRMT, the cast is inside the try, and any failure, including lost
                // communication, ends in a COMException without a retry.
                dataIN = (object[])pDataIN;
                com.AsignaEmpresa(dataIN);              
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

 

        public Int32 EjecutarSQL(object pDataIN,out object pDataOUT, out string pStError)
        {
            object[] dataIN, dataOUT;           

            try
            {
                // The cast is inside the try, so a value that is not an array is wrapped by the
                // final catch rather than retried.
                dataIN = (object[])pDataIN;

                int data;
                data = com.EjecutarSQL(dataIN,out dataOUT,out pStError);

                pDataOUT = dataOUT;
                return data;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {   
                // Reconnects, then casts pDataIN again, because the compiler does not treat dataIN
                // as definitely assigned inside a catch block.
                InicializaServer();

                object[] dataIN2, dataOUT2;

                dataIN2 = (object[])pDataIN;

                int data2;
                // A second failure propagates unwrapped, and pStError carries whatever the retried
                // service call returns.
                data2 = com.EjecutarSQL(dataIN2, out dataOUT2, out pStError);

                pDataOUT = dataOUT2;
                return data2;

            }
            catch (System.TimeoutException)
            {                
                // Timeouts get the same single reconnect and retry.
                InicializaServer();

                object[] dataIN2, dataOUT2;

                dataIN2 = (object[])pDataIN;

                int data2;
                data2 = com.EjecutarSQL(dataIN2, out dataOUT2, out pStError);

                pDataOUT = dataOUT2;
                return data2;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
 

        #region IDisposable Members
        public void Dispose()
        {
            // The null check lets Dispose run even when Set_Appserver never ran.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Close throws on a faulted WCF channel, so a faulted channel is aborted; any
                // other channel is closed normally, which ends the session.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion
    }
}
