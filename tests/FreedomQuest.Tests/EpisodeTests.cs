using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FreedomQuest.Common.Services;
using FreedomQuest.Episode101.MiniGames;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

namespace FreedomQuest.Tests
{
    public class EpisodeTests
    {
        ITestOutputHelper output;
        public EpisodeTests(ITestOutputHelper output) { this.output = output; }

        private static void WriteContent(string assetFile, string text)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Content", assetFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static GameServices StartGame(params string[] textIds)
        {
            WriteContent("UI/Fonts/Symbols/SymbolFont.xml", "<SymbolFontData />");
            WriteContent("UI/Fonts/SmallFont.xml", "<Font />");
            string entries = "";
            foreach (string id in textIds)
                entries += "<Entry Key=\"" + id + "\">" + id + "</Entry>";
            WriteContent("String Tables/neutral.xml", "<StringTable>" + entries + "</StringTable>");
            Game game = new Game();
            GameServices services = new GameServices(game, new GraphicsDeviceManager(game));
            Guide.ShowSignIn(1, false);
            services.CurrentPlayer = Gamer.SignedInGamers[PlayerIndex.One];
            return services;
        }

        [Fact]
        public void Explore()
        {
            GameServices services = StartGame("Guides_AllControllers_ChangeNumPadChoice", "Guides_AllControllers_MiniGameBack");
            PortalJunctionBoxForm form = new PortalJunctionBoxForm(services);
            services.UIServices.Screen.Forms.Add(form);
            services.UIServices.Screen.Update(0.01f);
            var control = typeof(PortalJunctionBoxForm).GetField("junctionBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            var buttons = (System.Collections.IList)control.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            foreach (PortalJunctionButton b in buttons) output.WriteLine(b.Type + " " + b.IsOn);
        }
    }
}
