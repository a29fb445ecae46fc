using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TicketProcessing;
using Xunit;

namespace ElvoLia.Tests
{
    public class ServerEventReaderTests
    {
        [Fact]
        public async Task EventsCloseOnBlankLineOrEndAndJoinTheirDataLines()
        {
            const string body = ": comment\nevent: scene.search_source\nid: 7\ndata: a\ndata:  b\n\nevent: dropped\n\ndata: last";
            var events = new List<ServerEventReader.ServerEvent>();
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(body));
            await ServerEventReader.ReadEventsAsync(stream, (e, _) => { events.Add(e); return Task.CompletedTask; });

            Assert.Equal(2, events.Count);
            Assert.Equal("scene.search_source", events[0].GetEvent());
            Assert.Equal("7", events[0].GetId());
            Assert.Equal("a\n b", events[0].GetData());
            Assert.Equal("", events[1].GetEvent());
            Assert.Equal("last", events[1].GetData());
        }
    }
}
