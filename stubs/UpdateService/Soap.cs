// Part of the update web service stand-in: message pieces that the WCF client packages have no public type for.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace Cyviza.UpdateService.StandIn
{
    internal static class Soap
    {
        public const string ServiceNamespace = "http://tempuri.org/";
        public const string RmNamespace = "http://schemas.xmlsoap.org/ws/2005/02/rm";

        /// <summary> A body &lt;{operation}Response&gt;, holding &lt;{operation}Result&gt; as DataContractSerializer writes a value of the declared type. </summary>
        public static BodyWriter Result(string operation, Type declaredType, object value)
        {
            return new Body(operation + "Response", ServiceNamespace, writer =>
            {
                if (declaredType != null)
                    new DataContractSerializer(declaredType, operation + "Result", ServiceNamespace).WriteObject(writer, value);
            });
        }

        public static Message Fault(MessageVersion version, string reason)
        {
            return Message.CreateMessage(version, FaultCode.CreateSenderFaultCode(new FaultCode("Fault", ServiceNamespace)), reason,
                version.Addressing.Equals(AddressingVersion.None) ? null : "http://www.w3.org/2005/08/addressing/soap/fault");
        }

        public class Body : BodyWriter
        {
            private readonly string _name;
            private readonly string _namespace;
            private readonly Action<XmlDictionaryWriter> _contents;

            public Body(string name, string ns, Action<XmlDictionaryWriter> contents) : base(true)
            {
                _name = name;
                _namespace = ns;
                _contents = contents;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(_name, _namespace);
                _contents(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary> A header whose contents are written by hand (the reliable-messaging header classes are internal). </summary>
        public class Header : MessageHeader
        {
            private readonly string _name;
            private readonly Action<XmlDictionaryWriter> _contents;
            private readonly bool _mustUnderstand;

            public Header(string name, Action<XmlDictionaryWriter> contents, bool mustUnderstand = false)
            {
                _name = name;
                _contents = contents;
                _mustUnderstand = mustUnderstand;
            }

            public override string Name => _name;

            public override bool MustUnderstand => _mustUnderstand;

            public override string Namespace => RmNamespace;

            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                _contents(writer);
            }
        }
    }
}
