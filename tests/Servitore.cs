/*
 * Serves fixed UTF-8 pages over HTTP on loopback for a single test and records every address
 * requested. The constructor picks a free port, starts the listener and hands requests to a
 * background thread until Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>A local HTTP server on 127.0.0.1 for one test: serves the given paths and keeps the
/// addresses asked; stops when disposed.</summary>
class Servitore : IDisposable
{
    readonly HttpListener ascolto = new HttpListener();
    readonly Dictionary<string, byte[]> pagine = new Dictionary<string, byte[]>();
    public readonly List<string> Richieste = new List<string>();
    public readonly string Url;

    public Servitore(params (string percorso, string contenuto)[] contenuti)
    {
        // Binding to port 0 lets the system choose a free port, which is released at once so
        // HttpListener can take it.
        TcpListener libera = new TcpListener(IPAddress.Loopback, 0);
        libera.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)libera.LocalEndpoint).Port + "/";
        libera.Stop();
        foreach (var c in contenuti) pagine[c.percorso] = Encoding.UTF8.GetBytes(c.contenuto);
        ascolto.Prefixes.Add(Url);
        ascolto.Start();
        new Thread(() =>
        {
            // Closing the listener makes GetContext throw, which ends the loop and the thread
            // without an error.
            try
            {
                while (true)
                {
                    HttpListenerContext richiesta = ascolto.GetContext();
                    // RawUrl keeps any query string, but lookup uses only the path, so /a?x=1 is
                    // logged as is and served as /a.
                    lock (Richieste) Richieste.Add(richiesta.Request.RawUrl);
                    byte[] pagina;
                    // Unknown paths get a 404 with an empty body.
                    if (!pagine.TryGetValue(richiesta.Request.Url.AbsolutePath, out pagina)) richiesta.Response.StatusCode = 404;
                    else richiesta.Response.OutputStream.Write(pagina, 0, pagina.Length);
                    richiesta.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    public void Dispose() { ascolto.Close(); }
}
