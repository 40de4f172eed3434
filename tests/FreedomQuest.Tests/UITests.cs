/*
 * Checks how Screen and Form map a design resolution onto the back buffer: letterboxing and
 * pillarboxing by aspect ratio, ordering controls by z order, anchoring to the bottom edge, and
 * placing a collection child from its parent. ScreenOf sets the back buffer size on a new device
 * before the Screen is created. HalfSizeForm gives a form whose bounds are half its design size,
 * so design lengths shrink by half.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using Xunit;

namespace FreedomQuest.Tests
{
    public class UITests
    {
        private static Screen ScreenOf(int width, int height, float? designAspectRatio)
        {
            GraphicsDevice device = new GraphicsDeviceManager(new Game()).GraphicsDevice;
            device.PresentationParameters.BackBufferWidth = width;
            device.PresentationParameters.BackBufferHeight = height;
            return new Screen(device, designAspectRatio);
        }

        // A 1280 x 720 design shown at half size.
        private static Form HalfSizeForm()
        {
            Form form = new Form();
            form.OriginalResolution = new Size(1280, 720);
            form.Bounds = new RectangleF(0, 0, 640, 360);
            return form;
        }

        [Fact]
        public void ScreenLetterboxesWiderDesign()
        {
            // At 16:9 the 800-wide buffer gives a height of 800 × 9 / 16 = 450, centred with (600
            // − 450) / 2 = 75 above.
            Assert.Equal(new RectangleF(0, 75, 800, 450), ScreenOf(800, 600, 16 / 9f).Bounds);
        }

        [Fact]
        public void FormNotFillingScreenIsPillarboxedAtItsOwnAspect()
        {
            Screen screen = ScreenOf(1280, 720, null);
            Form form = new Form();
            form.OriginalResolution = new Size(640, 480);
            form.FillScreen = false;
            screen.Forms.Add(form);
            screen.Update(0);

            // A 4:3 design on a 720-high screen is 720 × 4 / 3 = 960 wide, centred at (1280 − 960)
            // / 2 = 160.
            Assert.Equal(new RectangleF(160, 0, 960, 720), form.Bounds);
        }

        [Fact]
        public void FormStacksControlsByRelativeZOrderWithChildrenAboveTheirParent()
        {
            Screen screen = ScreenOf(1280, 720, null);
            Form form = new Form();
            form.OriginalResolution = new Size(1280, 720);
            form.ZOrder.RelativeValue = 2;
            Control top = new Control(), middle = new Control();
            CollectionControl bottom = new CollectionControl();
            CollectionControlChild child = new CollectionControlChild();
            top.ZOrder.RelativeValue = 5;
            middle.ZOrder.RelativeValue = 3;
            bottom.ZOrder.RelativeValue = 1;
            bottom.Children.Add(child);
            form.Controls.Add(top);
            form.Controls.Add(middle);
            form.Controls.Add(bottom);
            screen.Forms.Add(form);
            screen.Update(0);

            // The controls are sorted by relative values 1, 3 and 5, not by the order they were
            // added.
            Assert.Equal(new Control[] { bottom, middle, top }, form.Controls);
            // The child of bottom sits above its parent but still below middle, the next sibling.
            Assert.True(form.ZOrder < bottom.ZOrder && bottom.ZOrder < child.ZOrder && child.ZOrder < middle.ZOrder && middle.ZOrder < top.ZOrder);
            // With the form's relative value at 2, the control's absolute values are expected to
            // fall between 2 and 3.
            Assert.InRange(top.ZOrder.AbsoluteValue, 2f, 3f);
        }

        [Fact]
        public void BottomAnchoredControlKeepsItsScaledDistanceFromTheBottomEdge()
        {
            Form form = HalfSizeForm();
            form.Bounds = new RectangleF(0, 0, 640, 400);
            Control control = new Control();
            control.Anchor = AnchorStyles.Bottom;
            control.Location = new Vector2(100, 700);
            form.Controls.Add(control);

            // X is 100 at half size, 50. The design gap to the bottom, 720 − 700 = 20, becomes 10,
            // so y = 400 − 10 = 390.
            Assert.Equal(new Vector2(50, 390), control.CurrentLocation);
        }

        [Fact]
        public void CollectionChildJoinsItsParentsFormAndIsPlacedFromTheParent()
        {
            Form form = HalfSizeForm();
            CollectionControl parent = new CollectionControl();
            parent.Anchor = AnchorStyles.Top;
            parent.Location = new Vector2(100, 100);
            parent.Scale = new Vector2(2, 2);
            CollectionControlChild child = new CollectionControlChild();
            child.Location = new Vector2(10, 20);
            parent.Children.Add(child);
            form.Controls.Add(parent);

            // The child joins the parent before the parent joins the form, so the container
            // reaches it through the parent.
            Assert.Same(form, child.Container);
            // (60, 70) is the parent's (100, 100) at half size, (50, 50), offset by the child's
            // (10, 20).
            Assert.Equal(new Vector2(60, 70), child.CurrentLocation);
        }
    }
}
