/*
 * Builds the end-of-demo form for a 1280×720 layout, with a large title across the top and a
 * smaller message below it. Both texts and fonts are looked up by key from the UI content
 * provider.
 */
using FreedomQuest.Common.Services;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using SyroZo.GraphicalUI;

namespace FreedomQuest.Episode101.UI
{
    class EndOfDemoForm : Form
    {
        GameServices gameServices;

        public EndOfDemoForm(GameServices gameServices)
        {
            this.gameServices = gameServices;

            Initialize();
        }

        /// <summary>
        /// The message box is 1080 wide, which is 1280 minus 100 on each side. It starts at y 370,
        /// where the title area ends, and 370 + 270 leaves 80 pixels free at the bottom. Both
        /// shadows are black at alpha 128, about half opacity.
        /// </summary>
        private void Initialize()
        {
            this.OriginalResolution = new Size(1280, 720);
            this.ZOrder.RelativeValue = 10;
            this.IsVisible = true;

            GraphicalTextBox title = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            title.Text  = gameServices.UIServices.ContentProvider.GetText("EndOfDemoTitle");
            title.Font = gameServices.UIServices.ContentProvider.GetFont("BigFont");
            title.Location = new Microsoft.Xna.Framework.Vector2(0f, 0f);
            title.TextAreaSize = new Size(1280, 370);
            title.Format.LineAlignment = TextAlignment.Near;
            title.Format.VerticalAlignment = TextAlignment.Near;
            title.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
            this.Controls.Add(title);

            GraphicalTextBox message = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            message.Text = gameServices.UIServices.ContentProvider.GetText("EndOfDemoText");
            message.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            message.Location = new Microsoft.Xna.Framework.Vector2(100f, 370f);
            message.TextAreaSize = new Size(1080, 270);
            message.Format.LineAlignment = TextAlignment.Near;
            message.Format.VerticalAlignment = TextAlignment.Near;
            message.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
            this.Controls.Add(message);
        }
    }
}
