/*
 * Exposes a COM object whose members forward calls to a WCF channel held in com and rethrow
 * service errors as COMException. Set_Appserver must run first: it builds the channel and stores
 * its two values, while ProgramLogin stores its input in g_data_in. On a CommunicationException,
 * and for AS_ApplyUpdates, AS_GetRecords and EjecutarSQL also on a TimeoutException, the AS_
 * methods except AS_Execute, plus EjecutarSQL, call InicializaServer to rebuild the channel and
 * replay the login, then run the call once more. Other methods report these errors with the
 * inactivity text in Message, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

using KactusDiscovery;

namespace KNmShodoBD
{
    [Guid("AD9B5AE1-FD8D-4374-81A3-0455A6B1D9CC"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), ProgId("KNmShodoBD.KNmShodo")]
    public class KNmShodo : IKNmShodo, IAppServer, IDisposable
    {
        #region VARIABLES
        /// <summary>
        /// Channel to the service. It is null until Set_Appserver runs, and each Set_Appserver
        /// call, including the one made during a reconnect, replaces it with a new channel.
        /// </summary>
        private ServiceReference.IKNmShodoWCF com = null;
        /// <summary>
        /// g_data_in is the input of the last ProgramLogin call, which InicializaServer replays on
        /// a new channel. g_data_out only receives the output of that replayed login.
        /// </summary>
        private object g_data_in = null, g_data_out = null;
        /// <summary>
        /// Error text returned by the replayed login, used as the COMException message when that
        /// login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// g_valueA and g_valueB hold the arguments of the last Set_Appserver call so that
        /// InicializaServer can rebuild the channel with them.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Appended straight after the exception type name by the methods that do not retry, for
        /// example "System.TimeoutException" followed directly by this text. The Buscar,
        /// Actualizar, Generar, Asigna and EjecutarSQL methods put two spaces between the two.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #endregion

        #region GENERAL

        /// <summary>
        /// Leaves com null, so a call made before Set_Appserver fails on the null channel; in most
        /// methods the general catch turns this into a COMException that starts with
        /// "System.NullReferenceException".
        /// </summary>
        public KNmShodo()
        { }

        /// <summary>
        /// Reconnects after a transport error: it builds a new channel from the stored endpoint
        /// values and replays the stored login on it. ProgramLogin returns 0, not 1, when the login
        /// itself hits a transport error, so that case does not throw here, and the caller's retry
        /// then runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // The channel must be replaced before logging in, because the contract requires a
            // session and the new channel opens a new one that has not yet seen the login.
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin stores g_data_in again, so the stored input stays the same.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Keeps both values first, so that a later reconnect rebuilds the channel from the same
        /// arguments.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Replaces the current channel, then aborts the one it held. Every later call,
            // including retries, uses the new one.
            IClientChannel replaced = (IClientChannel)com;
            com = new ServiceWrapper<ServiceReference.IKNmShodoWCF>(valueA, valueB).Channel;
            if (replaced != null)
                replaced.Abort();
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        #region IAppServer Members

        /// <summary>
        /// A null result from the service is returned as DBNull.Value, which COM interop marshals
        /// as a null Variant instead of an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
           
            // FaultException derives from CommunicationException, so its clause must stay first;
            // otherwise errors reported by the service would trigger a reconnect and a repeated
            // update.
            try
            {
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // Retries once after reconnecting. The retry runs inside a catch block, so if it
                // throws, the later catch clauses do not see it and the raw exception reaches the
                // caller unwrapped.
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (TimeoutException Ex)
            {
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastException" followed directly by the cast error text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
           
        }

        /// <summary>
        /// Normalizes the inputs for the contract's object[] parameter. For example, Params =
        /// DBNull becomes "" and is sent as { "" }; Params = 5 is sent as { 5 }; an object[] is
        /// sent as it is. A null CommandText is sent as "".
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if(CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] parametros;
            if ((Params is object[]) && !(Params is DBNull))
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }
            object resultado;

            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // On success the caller's Params is always set to "", so any changes the service
                // makes to parametros are not passed back.
                Params = "";
                return resultado;
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                // Reuses parametros, which the failed call may already have changed through its
                // ref parameter.
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException Ex)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A non-DBNull Data must be an object[]. Any other type fails the cast, and because the
        /// cast runs before the try, the InvalidCastException reaches the caller unwrapped. DBNull
        /// is sent as { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametro;
            
            if (!(Data is DBNull))
            {
                parametro = (object[])Data;
            }
            else
            {
                parametro = new object[1];
                parametro[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, only a CommunicationException triggers
                // a reconnect here; a timeout is reported with the inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Reconnects and retries only on a CommunicationException, as AS_DataRequest does.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames, with OwnerData passed through by reference
        /// in both directions.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames. Row and RequestType are passed to the
        /// service unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Never reconnects: a CommunicationException becomes a COMException with its own message,
        /// and a timeout gets the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a login that fails is what InicializaServer
                // later replays.
                g_data_in = p_data_in;
                // A p_data_in that is not an object[] fails this cast, and the general catch
                // reports it with the message only, without the type name.
                object[] parametro = (object[])p_data_in;
                object[] salida;
                int v = com.ProgramLogin(parametro, out salida, out p_txtError);
                p_data_out = salida;
                return v;
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // Transport errors do not throw: they return 0, set the output to a boxed 0 and
                // put the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (TimeoutException Ex)
            {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
		}
        #region MétodosNoPublicados
		/// <summary>
		/// A DBNull input is sent as { "" }, and any other input must be an object[]. A failed cast
		/// here happens outside the try, so it is not wrapped. Transport errors are never retried.
		/// </summary>
		public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametro;

            if (pDataIN is DBNull)
            {
                parametro = new object[1];
                parametro[0] = "";
            }
            else
	        {
                parametro = (object[])pDataIN;
            }

            try
            {
                object[] salida;
                int v;
                v = com.Generic(parametro, out salida);
                pDataOUT = salida;
                return v;
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Never retries. The service time comes straight from the channel, and each error type is
        /// wrapped with two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            
            try
            {
                return com.BuscarFechaServidor();
              
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the program code unchanged and, like BuscarFechaServidor, never retries.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            
            try
            {
                com.ActualizarSalidas(pStCodProg);
               
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// pArrPrograma must be an object[]. A failed cast falls into the general catch and becomes
        /// a COMException that starts with "System.InvalidCastException".
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] parametro = (object[])pArrPrograma;
                object[] salida;
                com.BuscarPathProgramaArreglo(parametro, pStParams, pStTipUsua, pStCodUsua, out salida);
                pDataOUT = salida;
                
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's int result unchanged. The input must be an object[], as in
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                
                object[] parametro = (object[])pDataIN;
                return com.GenerarRMT(parametro);
                
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Sends the object[] input and returns nothing; it never reconnects.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] parametro = (object[])pDataIN;

                com.AsignaEmpresa(parametro);           
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Like AS_ApplyUpdates, both CommunicationException and TimeoutException lead to a
        /// reconnect and one more call, with pDataIN cast again inside each handler.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] parametro = (object[])pDataIN;
                object[] salida;
                int v;
                v = com.EjecutarSQL(parametro, out salida, out pStError);
                pDataOUT = salida;
                return v;
            }
            catch (FaultException Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                // If the reconnect or the repeated call throws, the exception leaves this handler
                // unwrapped, because the catch clauses that follow do not cover code inside a
                // catch block.
                InicializaServer();
                object[] parametro = (object[])pDataIN;
                object[] salida;
                int v;
                v = com.EjecutarSQL(parametro, out salida, out pStError);
                pDataOUT = salida;
                return v;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] parametro = (object[])pDataIN;
                object[] salida;
                int v;
                v = com.EjecutarSQL(parametro, out salida, out pStError);
                pDataOUT = salida;
                return v;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

          #endregion
        
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the channel but leaves com set, so only the first call has any effect on a live
        /// channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel cannot be closed normally, so it is aborted straight away
                // instead of first trying Close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    // Close fails when the server cannot be reached; the channel is aborted then.
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
            
        }
        #endregion

    }
   
}
