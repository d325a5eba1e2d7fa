/*
 * Exposes a session-based WCF service to COM clients by forwarding each call through a single
 * channel proxy held in `com`. Set_Appserver must run before any other call, since it stores the
 * two connection values and builds that channel. ProgramLogin records its input so that
 * InicializaServer can later rebuild the channel and replay the login with the same data. Every
 * method turns service faults and other errors into COMException, but they handle connection loss
 * differently: some rebuild the channel and retry once, while others report the inactivity message
 * or, in ProgramLogin's case, a return code. Dispose releases the channel according to its state.
 */
using KactusDiscovery;
using KFdPgeneBD.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KFdPgeneBD
{
    /// <summary>
    /// COM-visible contract with a fixed GUID, so COM clients keep binding to the same interface
    /// identity; its members mirror the WCF contract but take loosely typed object arguments that
    /// arrive as COM variants.
    /// </summary>
    [Guid("45C88977-C3EA-43DD-93DF-457F87B0EA81")]
    [ComVisible(true)]
    public interface IKFdPgene
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// Creatable from COM through this ProgId; AutoDual also publishes a class interface over the
    /// public members, including the Midas.IAppServer methods that are not on IKFdPgene.
    /// </summary>
    [Guid("A9625B08-57AD-4BB2-8B18-9E807341D900")]
    [ProgId("KFdPgeneBD.KFdPgene")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KFdPgene : IKFdPgene, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy shared by every forwarding method; it stays null until Set_Appserver runs,
        /// so an earlier call fails with a NullReferenceException that the general catch wraps in a
        /// COMException.
        /// </summary>
        private IKFdPgeneWCF com;

        /// <summary>
        /// User-facing text reporting that the idle time was exceeded and asking for a new login;
        /// several methods append it to the exception type name instead of retrying after a timeout
        /// or communication failure.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input, written by ProgramLogin and replayed by InicializaServer when the
        /// channel is rebuilt.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only g_Txterror is read, and only as the
        /// message of the COMException thrown when that login fails.
        /// </summary>
        private object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Connection values kept from the latest Set_Appserver call so a lost channel can be
        /// recreated with the same settings.
        /// </summary>
        private String g_valueA;
        private String g_valueB;

        public KFdPgene()
        {

        }
        /// <summary>
        /// Reconnection step used by the retrying catch blocks. It recreates the channel and logs
        /// in again, because the contract requires a session and a new channel starts a new one.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // A result of 1 means failure, whether the service returned it or ProgramLogin
            // produced it after a communication error or timeout; throwing here leaves the
            // caller's retry unattempted.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call builds a new channel, so every later call uses this one.
            com = new ServiceWrapper<IKFdPgeneWCF>(valueA, valueB).Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object val;
            try
            {
                // FaultException is caught before CommunicationException because it derives from
                // it; service-side errors are therefore reported directly instead of triggering a
                // reconnect.
                val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so the COM caller receives a null
                // variant instead of a null reference.
                if (val == null) return DBNull.Value;
                return val;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuild and retry once; an exception thrown by the retry is not caught by the
                // sibling clauses and leaves the method unwrapped.
                InicializaServer();
                val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (val == null) return DBNull.Value;
                return val;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (val == null) return DBNull.Value;
                return val;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The COM side may pass null or DBNull, while the contract expects a string and an
            // object array.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            // The wire contract needs object[], so a single value is wrapped. For example, Params
            // {1, 2} passes as is, Params 5 becomes {5}, and DBNull becomes {""} by way of the
            // line above.
            var spParams = Params is object[] && (Params is DBNull) == false;
            object[] param;
            if (spParams)
                param = (object[])Params;
            else
            {
                param = new object[1];
                param[0] = Params;
            }

            object val;
            try
            {
                val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // The caller's ref Params is reset to an empty string rather than receiving the
                // array the service returned in param.
                Params = "";
                return val;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return val;
            }

            catch (TimeoutException)
            {
                InicializaServer();
                val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return val;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;
            // Any non-DBNull Data is cast to object[] before the try, so a value of another type
            // raises InvalidCastException directly instead of a COMException. DBNull is sent as
            // {""}.
            if ((Data is DBNull) == false)
                param = (object[])Data;
            else
            {
                param = new object[1];
                param[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here; a timeout is reported with the
                // inactivity message below.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // Unlike the other AS_ methods, this one never reconnects: a communication failure
                // is reported with its own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so that a later reconnect replays this input even if the
                // current login fails.
                g_data_in = p_data_in;
                object[] pDataOutTmp;
                // p_data_in must be an object array; any other value makes the cast throw, and the
                // general catch reports it as a COMException.
                int iReturn = com.ProgramLogin((object[])p_data_in, out pDataOutTmp, out p_txtError);
                p_data_out = pDataOutTmp;
                return iReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection problems are reported through the return value 1 and p_txtError
                // instead of an exception; InicializaServer depends on this to detect a failed
                // re-login. p_data_out becomes the integer 0.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINTmp;
            // DBNull input is sent as the one-element array {""}; any other value must already be
            // an object array.
            if (pDataIN is DBNull == true)
            {
                pDataINTmp = new object[1];
                pDataINTmp[0] = "";
            }
            else
            {
                pDataINTmp = (object[])pDataIN;
            }
            try
            {
                object[] pDataOutTmp;
                int iReturn = com.Generic(pDataINTmp, out pDataOutTmp);
                pDataOUT = pDataOutTmp;
                return iReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: both communication failures and timeouts are reported as the
                // inactivity message.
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
            catch (CommunicationException ex)
            {
                // From this method on, the type name and message are joined with two spaces,
                // whereas the methods above concatenate them directly.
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

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOutTmp;
                // pArrPrograma must be an object array; the service's array output is handed back
                // to COM as an object.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOutTmp);
                pDataOUT = pDataOutTmp;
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

        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast to object[] happens inside the try, so a wrong argument type reaches
                // COM as a COMException carrying the InvalidCastException type name.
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
                // Communication failures and timeouts are reported without reconnecting, unlike in
                // EjecutarSQL.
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

        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOut;
                // pStError is filled by the service; the integer result is returned to the caller
                // unchanged.
                int iResult = com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return iResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the statement once; if the connection was lost after the
                // service had already run it, the statement executes twice.
                InicializaServer();
                object[] dataOut;
                int iResult = com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return iResult;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] dataOut;
                int iResult = com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return iResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            // The proxy is expected to also be an IClientChannel; the null check on com keeps
            // Dispose harmless when Set_Appserver never ran.
            IClientChannel chanel = com as IClientChannel;

            if (com != null)
            {
                // A faulted WCF channel cannot be closed gracefully, because Close throws in that
                // state, so it is aborted instead; otherwise Close ends the session normally.
                if (chanel.State == CommunicationState.Faulted)
                {
                    chanel.Abort();
                }
                else
                {
                    chanel.Close();
                }
            }
        }
    }
}
