using System.Collections.Generic;
using pelriLin;
using pelriLin.Common;
using Xunit;

namespace pelriLin.Tests
{
    /// <summary>
    /// The websocket: every notice and chat message is routed by its JSON type.
    /// </summary>
    public class CommonTests
    {
        [Fact]
        public void VWebSocket_RoutesByType()
        {
            var ws = new VWebSocket();
            var got = new List<string>();
            ws.RegisterMessageEvent("chatMsg", x => got.Add("old"));
            ws.RegisterMessageEvent("chatMsg", x => got.Add(x));
            ws.RegisterMessageEvent("fileMsg", x => got.Add("file"));
            ws.Dispatch("{\"type\":\"chatMsg\",\"data\":{\"id\":1}}");
            ws.Dispatch("not json");
            ws.Dispatch("{\"type\":\"other\"}");
            ws.RemoveMessageEvent("fileMsg");
            ws.Dispatch("{\"type\":\"fileMsg\"}");
            Assert.Equal(new[] { "{\"type\":\"chatMsg\",\"data\":{\"id\":1}}" }, got);
        }
    }
}
