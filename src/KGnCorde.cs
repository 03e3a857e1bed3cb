/*
 * Exposes a COM-visible object that forwards each client call to a session-based WCF service
 * channel and wraps the errors it catches in COMException. Set_Appserver must run first: it stores
 * host and port, releases any previous channel and opens a new one. ProgramLogin then logs in and
 * keeps its input. Six of the seven IAppServer methods (all but AS_Execute) handle a
 * CommunicationException by calling InicializaServer, which replays Set_Appserver and ProgramLogin
 * with the stored host, port and login data, and then retry once. The other methods never retry,
 * and most of them report timeouts with the fixed inactivity message.
 */
using System.Runtime.InteropServices;
using System.ServiceModel;
using System;

namespace KGnCordeBD
{
    /// <summary>
    /// COM clients bind to this interface GUID and to the class GUID and ProgId below, so changing
    /// any of them breaks existing registrations and callers.
    /// </summary>
    [Guid("E90A114D-0FD4-4D57-8A17-ADF57DEDAF88")]
    [ComVisible(true)]

    public interface IKGnCorde
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }



    /// <summary>
    /// AutoDual publishes the class's public methods, including the IAppServer ones, to COM clients
    /// alongside IKGnCorde.
    /// </summary>
    [Guid("77C4C71D-7B77-4962-A1DE-1E26F04AFDA8")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KGnCordeBD.KGnCorde")]

    public class KGnCorde : KGnCordeBD.IKGnCorde, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Put after the exception type name when a call times out and, in most of the methods
        /// outside the IAppServer region, when the connection fails, so the client sees this
        /// inactivity text instead of the transport's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KGnCorde()
        {

        }
        /// <summary>
        /// Host and port from the last Set_Appserver; InicializaServer reuses them to reconnect to
        /// the same endpoint.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Every method calls through this channel. It stays null until Set_Appserver runs, so an
        /// earlier call raises a NullReferenceException, which the catch-all clauses turn into a
        /// COMException.
        /// </summary>
        private KGnCordeBD.ServiceReference.IKGnCordeWCF com;

        //Datos para inicializacion manual
        private object g_data_in;
        /// <summary>
        /// These receive the output and error text of a replayed login. When that login returns
        /// non-zero, g_Txterror becomes the COMException message. ProgramLogin sets g_data_in, so a
        /// replay sends the same data as the client's last login.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Reconnects for the retry paths. Set_Appserver replaces the channel, then ProgramLogin
        /// replays the stored login data. A non-zero result counts as failure and is thrown as a
        /// COMException carrying the server's error text. If ProgramLogin was never called, the
        /// replay sends a null input array.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0){
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Host and port are stored before the old channel is released, so a later InicializaServer
        /// can rebuild the same connection. The new channel is the Channel property of a
        /// ServiceWrapper built for that endpoint.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The previous channel is closed, or aborted, as in Dispose before it is replaced, so
            // a reconnect leaves no connection open behind it.
            Dispose();
            this.com = new KactusDiscovery.ServiceWrapper<KGnCordeBD.ServiceReference.IKGnCordeWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IAppServer Members

        // **************************************************
        // * INICIO METODOS DE ADMINISTRACION DE LA APLICACION
        // **************************************************

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result = null;
            // FaultException derives from CommunicationException, so its clause must stay first:
            // errors reported by the server are passed on, and only transport failures reach the
            // reconnect branch. TimeoutException is not a CommunicationException, so it has its
            // own clause.
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref  OwnerData);

                // A null result is replaced with DBNull.Value, which COM interop marshals as a
                // null variant rather than an empty one.
                if (result == null) return System.DBNull.Value; else return result;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException)
            {
                // Reconnect, log in again and repeat the call once. A failed login arrives as the
                // COMException that InicializaServer throws. An exception from the repeated call
                // is not handled by the later catch clauses, so it leaves the method with its own
                // type.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref  OwnerData);

                if (result == null) return System.DBNull.Value; else return result;
            }

            catch (TimeoutException Err)
            {
                throw new COMException((Err.GetType().FullName + "  " + Message));
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The service takes Params as an object array, so the COM value is normalised first. A
        /// null CommandText becomes "", DBNull becomes {""}, an array passes as it is, and any
        /// other value, such as 5, is wrapped as {5}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object result = null;
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] tmpObject = { };

            if (Params is object[] && !(Params is System.DBNull))
                tmpObject = (object[])Params;
            else
            {
                tmpObject = new object[1];
                tmpObject[0] = Params;
            }

            try
            {
                // tmpObject is passed by ref, but nothing it holds after the call is copied back
                // into Params.
                result = com.AS_GetRecords(ProviderName, Count, out  RecsOut, Options, CommandText, ref  tmpObject, ref  OwnerData);
                // After a successful call Params is always reset to "", so the caller gets an
                // empty string back through its ref argument whatever it sent.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out  RecsOut, Options, CommandText, ref  tmpObject, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull becomes {""}, and any other value is cast to object[]. The cast happens before
        /// the try, so a value that is not an object array throws InvalidCastException to the
        /// caller without COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tmpObject;
            if (!(Data is System.DBNull))
            {
                tmpObject = (object[])Data;
            }
            else
            {
                tmpObject = new object[1];
                tmpObject[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, tmpObject);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, tmpObject);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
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
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref, so whatever the service sends back replaces the
                // caller's value. AS_RowRequest passes it the same way.
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref  Params, ref  OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                // Unlike the other IAppServer methods, this one does not retry a transport
                // failure; it reports the failure with the transport's own message.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException Err)
            {

                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        // **********************************************************
        // * INICIO CODIGO QUE EJECUTA LA ACCION REQUERIDA POR USUARIO
        // **********************************************************

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The login input is kept before the call, even if the call then fails, so
                // InicializaServer can replay it. A value that is not an array fails the cast
                // inside the try and is reported as a COMException with the cast error's message.
                g_data_in = p_data_in;
                

                object[] tmpObjectOUT;
                // InicializaServer treats any non-zero result as a failed login, and the server's
                // error text comes back through p_txtError.
                int result = com.ProgramLogin((object[])p_data_in, out tmpObjectOUT, out p_txtError);

                p_data_out = tmpObjectOUT;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                if (((System.ServiceModel.IClientChannel)(com)).State != System.ServiceModel.CommunicationState.Opened)
                    throw new COMException(ex.Message);
                else
                    throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] tmpObjectIN;
            // DBNull becomes {""}; any other value is cast before the try, so a non-array input
            // throws InvalidCastException without COMException wrapping.
            if (pDataIN is System.DBNull)
            {
                tmpObjectIN = new object[1];
                tmpObjectIN[0] = "";
            }
            else
            {
                tmpObjectIN = (object[])pDataIN;
            }

            try
            {
                object[] tmpObjectOUT;
                int result = com.Generic(tmpObjectIN, out tmpObjectOUT);

                pDataOUT = tmpObjectOUT;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures are not retried here. They are reported as the exception
                // type name followed by the inactivity message, with no separator.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        // *** INICIO MANTIS 227206 ****//

        public DateTime BuscarFechaServidor()

        {

            try

            {

                // The server's date and time is returned as the service sends it, with no
                // conversion on this side.
                return com.BuscarFechaServidor();

            }

            catch (FaultException ex)

            {

                throw new COMException(ex.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (TimeoutException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }

        }

        // ** INICIO MANTIS 228419 ***

        public void ActualizarSalidas(string pStCodProg)

        {

            try

            {

                // The program code goes to the service with no local check, so a null or empty
                // code is sent unchanged.
                com.ActualizarSalidas(pStCodProg);

            }

            catch (FaultException ex)

            {

                throw new COMException(ex.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (TimeoutException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }

        }

        // *** FIN MANTIS 228419 ***

        // *** FIN MANTIS 227206 ***

        // INICIO MANTIS 232115 //

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)

        {

            try

            {

                object[] tmpObjectOUT;

                // pArrPrograma is cast inside the try, so a value that is not an array is reported
                // as a COMException starting with the InvalidCastException type name.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out tmpObjectOUT);



                // The object[] result is handed to COM through an object out parameter, where the
                // client receives it as a variant array.
                pDataOUT = tmpObjectOUT;

            }

            catch (FaultException ex)

            {

                throw new COMException(ex.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (TimeoutException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }

        }

        // FIN MANTIS 232115 //

        public int GenerarRMT(object pDataIN)

        {

            try

            {

                // The service's integer is returned unchanged; this class gives its values no
                // meaning of its own.
                return com.GenerarRMT((object[])pDataIN);

            }

            catch (FaultException ex)

            {

                throw new COMException(ex.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (TimeoutException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }

        }

        public void AsignaEmpresa(object pDataIN)

        {

            try

            {

                // The service returns nothing, so the caller knows the call succeeded only because
                // no exception was thrown.
                com.AsignaEmpresa((object[])pDataIN);

            }

            catch (FaultException ex)

            {

                throw new COMException(ex.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (TimeoutException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }

        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)

        {

            try

            {

                object[] tmpObjectOUT;

                // The status code, output array and error text all come from the service. When the
                // call throws, the caller gets the COMException instead of these values.
                int result = com.EjecutarSQL((object[])pDataIN, out tmpObjectOUT, out pStError);



                pDataOUT = tmpObjectOUT;



                return result;

            }

            catch (FaultException ex)

            {

                throw new COMException(ex.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (TimeoutException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }

        }

        /// <summary>
        /// A faulted WCF channel must be aborted, because calling Close on it throws. Channels in
        /// any other state are closed normally, and aborted when the server has gone away.
        /// </summary>
        public void Dispose()
        {
            // com is null before the first Set_Appserver, so that first call releases nothing. The
            // field is not cleared afterwards and keeps pointing at the closed or aborted channel
            // until Set_Appserver replaces it.
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)(com)).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                else
                {
                    try
                    {
                        ((System.ServiceModel.IClientChannel)(com)).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((System.ServiceModel.IClientChannel)(com)).Abort();
                    }
                }
            }
        }
    }
}
