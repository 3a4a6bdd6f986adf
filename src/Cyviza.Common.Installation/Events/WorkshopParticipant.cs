/*
 * One participant's workshop booking with its dates, seminar, links and WorkshopHardlock. Each of
 * its nine properties, from TeilnehmerName to WorkshopHardlock, is both a data member and a
 * message header, so the type can be serialized as a data contract and sent as a WCF message whose
 * body stays empty.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Events
{
    [Serializable]
    [DataContract]
    [MessageContract]
    public class WorkshopParticipant
    {
        [DataMember, MessageHeader]
        public string TeilnehmerName { get; set; }
        [DataMember, MessageHeader]
        public DateTime TerminStart { get; set; }
        [DataMember, MessageHeader]
        public DateTime TerminEnde { get; set; }
        [DataMember, MessageHeader]
        public string SeminarTitel { get; set; }
        [DataMember, MessageHeader]
        public int Kdnr { get; set; }
        [DataMember, MessageHeader]
        public string LinkDetails { get; set; }
        [DataMember, MessageHeader]
        public string LinkTeilnahme { get; set; }
        [DataMember, MessageHeader]
        public string LinkDownload { get; set; }
        [DataMember, MessageHeader]
        public string WorkshopHardlock { get; set; }
    }
}
