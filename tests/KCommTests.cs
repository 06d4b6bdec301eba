using System.Collections.Generic;
using System.Linq;
using System.Text;
using KComm.Connections;
using KComm.Protocols;
using Xunit;

namespace Tests
{
    /// <summary>The rules of Protocol 3000 and of the connections that the dialogs rest on.</summary>
    public class KCommTests : UiTest
    {
        [Fact]
        public void Protocol3000FramesCommandsByTheirWords()
        {
            Protocol3000 p = new Protocol3000();
            // The name is mapped to the unit's word and the parameters are joined with commas
            // after one space. A query puts '?' straight after the word, before that space.
            Assert.Equal("#WND-COORD 1,10,20,70,60\r", p.Command("WIN_COORD", new[] { "1", "10", "20", "70", "60" }, false));
            Assert.Equal("#NET-IP?\r", p.Command("NET_IP", new string[0], true));
            Assert.Equal("#MIRROR-V? 2\r", p.Command("MIRROR_V", new[] { "2" }, true));
            Assert.Equal("#PRST-RCL 3\r", p.Command("RECALL_SETUP", new[] { "3" }, false));
            Assert.Equal("#\r", p.Handshake);
        }

        [Fact]
        public void Protocol3000ParsesAnswersAndErrors()
        {
            Protocol3000 p = new Protocol3000();
            List<string> raised = new List<string>();
            p.dataReceived += (data, type, kid) => raised.Add(type + " " + kid + " " + string.Join("|", data));
            // Two whole answers end in CR LF. The third has no line end, so NextMessage stops
            // there with null and leaves it in the buffer.
            StringBuilder received = new StringBuilder("~05@WND-SRC 2,3\r\n~12@NAME ERR 002\r\n~01@MIRROR-H 1,0");
            string message;
            while ((message = p.NextMessage(received)) != null)
                p.Receive(message);
            Assert.Equal(new[] { "WINDOW_SOURCE 5 2|3", "UNIT_NAME 12 ERR 002" }, raised);
            Assert.Equal("~01@MIRROR-H 1,0", received.ToString());
            // A query and its answer share one Key despite the '?', the parameter and the machine
            // prefix, so an answer can be matched to what asked for it.
            Assert.Equal(p.Key("#NAME? 1\r"), p.Key("~12@NAME ERR 002"));
            // An error answer has no parameters, and the same "ERR 002" reaches dataReceived as
            // its data.
            Assert.Equal("", p.Parameters("~12@NAME ERR 002"));
            Assert.Equal("2,3", p.Parameters("~05@WND-SRC 2,3"));
        }

        [Fact]
        public void WaitedCommandGivesParametersOrNothingOnError()
        {
            using (Rig rig = new Rig())
            {
                Connection connection = rig.Open();
                // UDP as a parameter reads the unit's entry ETH-PORT:UDP, which Start fills with
                // the rig's own port.
                Assert.Equal("UDP," + rig.Port, connection.SendCommandWaitResponse("NET_PORT", new[] { "UDP" }, true, true));
                // ACTIVE-WND is rejected with ERR 002 by a unit that is not a PIP-4, and a waited
                // command gives "" for any error.
                Assert.Equal("", connection.SendCommandWaitResponse("ACTIVE_WINDOW"));
                connection.Disconnect();
            }
        }

        [Fact]
        public void FileGoesOutInNumberedPacketsEachAcknowledged()
        {
            using (Rig rig = new Rig())
            {
                Connection connection = rig.Open();
                List<string> reports = new List<string>();
                connection.FilePacketWasSend += (current, total, error) => reports.Add(current + "/" + total + " " + error);
                Assert.Equal("~01@LDFW 400 READY", connection.SendWaitResponse("#LDFW 400\r"));
                // The unit counts 400 bytes in packets of 150, 150 and 100. Only the third brings
                // the total to 400, so only its reply ends with END.
                Assert.Equal("~01@PACKET 3 OK END", connection.SendFileWaitResponse(new byte[400]));
                Assert.True(Ui.WaitFor(() => reports.Count == 3));
                Assert.Equal(new[] { "1/3 ", "2/3 ", "3/3 " }, reports);
                // Skip(1) drops the "#LDFW 400" line. Each packet is logged as its number and
                // length.
                Assert.Equal(new[] { "PACKET 1 150", "PACKET 2 150", "PACKET 3 100" }, rig.Unit.Received().Skip(1));
                connection.Disconnect();
            }
        }

        [Fact]
        public void MissingAcknowledgeStopsTheFile()
        {
            using (Rig rig = new Rig())
            {
                Connection connection = rig.Open();
                List<string> reports = new List<string>();
                connection.FilePacketWasSend += (current, total, error) => reports.Add(current + "/" + total + " " + error);
                Assert.Contains("READY", connection.SendWaitResponse("#LDFW 400\r"));
                // Stop closes the unit's sockets, so packet 1 never gets its acknowledgement.
                rig.Unit.Stop();
                Assert.Equal("", connection.SendFileWaitResponse(new byte[400]));
                Assert.True(Ui.WaitFor(() => reports.Count == 1));
                // The pause makes sure that no later packet is reported after the one failure.
                Ui.WaitFor(() => false, 300);
                Assert.Equal(new[] { "1/3 Unit is not responding" }, reports);
                connection.Disconnect();
            }
        }
    }
}
