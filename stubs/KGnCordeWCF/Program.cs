// Stand-in for the application server behind IKGnCordeWCF, which cannot be had here: hosts the
// contract over net.tcp on Mono, at net.tcp://localhost:{first argument}/IKGnCordeWCF, until its
// standard input closes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using KGnCordeBD.ServiceReference;

namespace KGnCordeWCF
{
    static class Program
    {
        static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(KGnCordeService), new Uri("net.tcp://localhost:" + args[0]));
            var endpoint = host.AddServiceEndpoint(typeof(IKGnCordeWCF), new NetTcpBinding(SecurityMode.None), nameof(IKGnCordeWCF));
            foreach (var operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new ObjectArraySerializer(operation));
            }
            host.Open();
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(new ReasonFault());
            Console.WriteLine("listening on " + endpoint.Address);
            Console.In.ReadToEnd();
            host.Close();
        }
    }

    // Mono ignores [ServiceKnownType] on synchronous operations, so object[] is made known here.
    class ObjectArraySerializer : DataContractSerializerOperationBehavior
    {
        public ObjectArraySerializer(OperationDescription operation) : base(operation) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    // Mono's own fault for a thrown exception can't be read by the .NET client: this one can.
    class ReasonFault : IErrorHandler
    {
        public bool HandleError(Exception error) { return true; }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var reason = MessageFault.CreateFault(new FaultCode("Receiver"), new FaultReason(error.Message));
            fault = Message.CreateMessage(version, reason, null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
