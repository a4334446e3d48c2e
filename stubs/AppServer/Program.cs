// Stand-in for the application server, which can't be had here: it speaks the IKNmPeusaWCF contract over net.tcp
// (run under Mono) and answers from what it receives. Start: mono AppServer.exe host:port service user password
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using KNmPeusaBD.ServiceReference;

namespace AppServer
{
    // Mono ignores ServiceKnownType, so every operation comes in untyped and is read by hand.
    [ServiceContract(Namespace = Session.Ns, SessionMode = SessionMode.Required)]
    public interface IUntyped
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message Process(Message request);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Session : IUntyped
    {
        public const string Ns = "http://kactus";
        static readonly Type[] Known = { typeof(object[]) };
        internal static string User, Password;

        bool loggedIn;
        readonly List<string> providers = new List<string>();

        public Message Process(Message request)
        {
            string name = request.Headers.Action.Substring(request.Headers.Action.LastIndexOf('/') + 1);
            MethodInfo method = typeof(IKNmPeusaWCF).GetMethod(name);
            ParameterInfo[] parameters = method.GetParameters();
            var received = new Dictionary<string, object>();
            using (XmlDictionaryReader reader = request.GetReaderAtBodyContents())
            {
                reader.ReadStartElement(name, Ns);
                foreach (ParameterInfo p in parameters.Where(p => !p.IsOut))
                {
                    Type type = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                    received[p.Name] = new DataContractSerializer(type, p.Name, Ns, Known).ReadObject(reader);
                }
            }
            Console.WriteLine(name + " " + string.Join(" ", received.Values.Select(Show)));

            if (name != "ProgramLogin" && !loggedIn)
            {
                return Message.CreateMessage(request.Version,
                    MessageFault.CreateFault(new FaultCode("Receiver"), new FaultReason("Session not logged in: call ProgramLogin first")), null);
            }
            object provider;
            if (received.TryGetValue("ProviderName", out provider) && !providers.Contains((string)provider))
            {
                providers.Add((string)provider);
            }

            // Echo: an object result holds the values received, an int the number of items received.
            object[] values = received.Values.ToArray();
            int count = values.Sum(v => v is object[] ? ((object[])v).Length : 1);
            object result = method.ReturnType == typeof(int) ? (object)count : values;
            object outArray = values.OfType<object[]>().FirstOrDefault();
            string error = "";
            if (name == "ProgramLogin")
            {
                object[] login = (object[])received["pDataIN"];
                loggedIn = login.Length == 2 && Equals(login[0], User) && Equals(login[1], Password);
                result = loggedIn ? 0 : 1;
                outArray = loggedIn ? new object[] { login[0] } : new object[0];
                error = loggedIn ? "" : "Invalid user or password";
            }
            else if (name == "BuscarFechaServidor") { result = DateTime.Now; }
            else if (name == "AS_GetProviderNames") { result = string.Join(",", providers); }
            else if (name == "AS_ApplyUpdates") { result = null; count = 0; }

            var reply = new List<KeyValuePair<ParameterInfo, object>>();
            foreach (ParameterInfo p in parameters.Where(p => p.ParameterType.IsByRef))
            {
                Type type = p.ParameterType.GetElementType();
                object value = !p.IsOut ? received[p.Name]
                    : type == typeof(int) ? (object)count
                    : type == typeof(string) ? error : outArray;
                reply.Add(new KeyValuePair<ParameterInfo, object>(p, value));
            }
            return Message.CreateMessage(request.Version, method.GetCustomAttribute<OperationContractAttribute>().ReplyAction,
                new Reply(name, method.ReturnType, result, reply));
        }

        static string Show(object value)
        {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "{" + string.Join(",", array.Select(Show)) + "}";
        }

        class Reply : BodyWriter
        {
            readonly string name;
            readonly Type resultType;
            readonly object result;
            readonly List<KeyValuePair<ParameterInfo, object>> parts;

            public Reply(string name, Type resultType, object result, List<KeyValuePair<ParameterInfo, object>> parts) : base(true)
            {
                this.name = name; this.resultType = resultType; this.result = result; this.parts = parts;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(name + "Response", Ns);
                if (resultType != typeof(void))
                {
                    new DataContractSerializer(resultType, name + "Result", Ns, Known).WriteObject(writer, result);
                }
                foreach (var part in parts)
                {
                    new DataContractSerializer(part.Key.ParameterType.GetElementType(), part.Key.Name, Ns, Known).WriteObject(writer, part.Value);
                }
                writer.WriteEndElement();
            }
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            Session.User = args[2];
            Session.Password = args[3];
            string address = "net.tcp://" + args[0] + "/" + args[1];
            var host = new ServiceHost(typeof(Session));
            host.AddServiceEndpoint(typeof(IUntyped), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Console.WriteLine("listening on " + address);
            while (Console.ReadLine() != null) { }
            host.Abort();
        }
    }
}
