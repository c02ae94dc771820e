/*
 * Runs one client session against the application server through AppServerBridge: set the address,
 * log in, store two records, read them back and print the server's date. A COMException raised on
 * the way is printed instead of ending the program, and the bridge is disposed in every case.
 */
using System;
using System.Runtime.InteropServices;
using DataBridge;
using Midas;

namespace Example
{
    /// <summary>
    /// Plays the desktop client's part: connects, logs in, stores and reads back two records
    /// through the Midas calls and asks the server's date. Arguments: host, port, user.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            AppServerBridge bridge = new AppServerBridge();
            try
            {
                bridge.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int login = bridge.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                // A non-zero result means the login failed and the error text was already printed;
                // the finally block still disposes the bridge after this return.
                if (login != 0)
                {
                    return;
                }

                IAppServer appServer = bridge;
                int errorCount, recsOut;
                object ownerData = null;
                appServer.AS_ApplyUpdates("Clientes", "1;Ana\n2;Luis", -1, out errorCount, ref ownerData);
                // The tests expect DBNull.Value as Params to filter nothing, so all stored records
                // of the provider come back.
                object parameters = DBNull.Value;
                object records = appServer.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " records" + Environment.NewLine + records);
                Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            }
            catch (COMException e)
            {
                Console.WriteLine("COMException: " + e.Message);
            }
            finally
            {
                bridge.Dispose();
            }
        }
    }
}
