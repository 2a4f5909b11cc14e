// Stand-in for the EFAM agent web service (EFAMAgentWebService.asmx), a server that is not part
// of this repository. It answers the proxy's SOAP 1.2 posts on HttpListener, at a loopback
// prefix given on the command line:
//     mono EFAMServer.exe http://127.0.0.1:8090/ data.xml
using System;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Link.EFAM.Engine.InternalServices;

namespace Link.EFAM.Stubs.Server
{
    public class EFAMServer
    {
        private const string SoapNamespace = "http://www.w3.org/2003/05/soap-envelope";

        private HttpListener m_listener = new HttpListener();
        private AgentService m_service;

        public EFAMServer(string prefix, ServerData data)
        {
            m_service = new AgentService(data);
            m_listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono EFAMServer.exe http://127.0.0.1:PORT/ data.xml");
                Environment.Exit(2);
            }

            new EFAMServer(args[0], ServerData.Load(args[1])).Start();
            Console.WriteLine("EFAM agent web service stand-in at " + args[0] + "EFAMAgentWebService.asmx");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;

                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
            }
        }

        /// <summary>
        /// Calls the web method named by the body's element, with its child elements as arguments,
        /// and answers &lt;XResponse&gt;&lt;XResult&gt;; a fault with HTTP 500 when that fails.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
            System.IO.MemoryStream body = new System.IO.MemoryStream();

            using (XmlWriter writer = XmlWriter.Create(body, settings))
            {
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteStartElement("soap", "Body", SoapNamespace);

                try
                {
                    XmlDocument request = new XmlDocument();
                    request.Load(context.Request.InputStream);
                    XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
                    names.AddNamespace("soap", SoapNamespace);
                    XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", names);
                    MethodInfo method = call == null ? null : typeof(AgentService).GetMethod(call.LocalName);

                    if (method == null || !context.Request.Url.AbsolutePath.EndsWith("/EFAMAgentWebService.asmx"))
                        throw new InvalidOperationException("Unknown web method: " + (call == null ? "" : call.LocalName));

                    ParameterInfo[] parameters = method.GetParameters();
                    object[] arguments = new object[parameters.Length];

                    for (int i = 0; i < parameters.Length; i++)
                    {
                        XmlElement argument = call[parameters[i].Name, EFAMAgentWebService.Namespace];
                        arguments[i] = argument == null ? null : argument.InnerText;
                    }

                    object result = method.Invoke(m_service, arguments);

                    writer.WriteStartElement(method.Name + "Response", EFAMAgentWebService.Namespace);
                    if (method.ReturnType != typeof(void))
                    {
                        XmlRootAttribute root = new XmlRootAttribute(method.Name + "Result") { Namespace = EFAMAgentWebService.Namespace };
                        new XmlSerializer(method.ReturnType, root).Serialize(writer, result);
                    }
                    writer.WriteEndElement();
                }
                catch (Exception e)
                {
                    if (e is TargetInvocationException)
                        e = e.InnerException;

                    context.Response.StatusCode = 500;
                    writer.WriteStartElement("soap", "Fault", SoapNamespace);
                    writer.WriteStartElement("soap", "Code", SoapNamespace);
                    writer.WriteElementString("soap", "Value", SoapNamespace, "soap:Receiver");
                    writer.WriteEndElement();
                    writer.WriteStartElement("soap", "Reason", SoapNamespace);
                    writer.WriteStartElement("soap", "Text", SoapNamespace);
                    writer.WriteAttributeString("xml", "lang", null, "en");
                    writer.WriteString(e.Message);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // Each call on a connection of its own: Mono's client and listener do not agree on
            // reusing one.
            context.Response.KeepAlive = false;
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body.ToArray(), 0, (int)body.Length);
            context.Response.Close();
        }
    }
}
