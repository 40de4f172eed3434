/*
 * Renders a block of text into a rectangle through a font that lays the glyphs out into a
 * BufferedSpriteBatch, and replays that buffer on later frames. Each property setter compares the
 * new value with the old one and marks the buffer dirty only on a real change. Render rebuilds the
 * buffer only when it is marked dirty or when the layout format reports an in-place change.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    public class AdvancedUITextSceneNode : UISceneNode
    {
        public AdvancedUITextSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        }

        IGraphicalFont font;
        public IGraphicalFont Font
        {
            get { return font; }
            set
            {
                if (font == value)
                    return;
                font = value;

                bufferNeedsUpdate = true;
            }
        }

        String text = "";
        public String Text
        {
            get { return text; }
            set
            {
                // Null is stored as an empty string, which Render treats as nothing to draw.
                if (value == null)
                    value = "";
                if (String.Compare(text, value) == 0)
                    return;

                text = value;
                bufferNeedsUpdate = true;
            }
        }

        RectangleF drawingArea;
        public RectangleF DrawingArea
        {
            get { return drawingArea; }
            set
            {
                if (drawingArea == value)
                    return;

                drawingArea = value;
                bufferNeedsUpdate = true;
            }
        }

        Vector2 scale = new Vector2(1.0f, 1.0f);
        public Vector2 Scale
        {
            get { return scale; }
            set
            {
                if (scale == value)
                    return;

                scale = value;
                bufferNeedsUpdate = true;
            }
        }

        TextLayoutInfo format = new TextLayoutInfo();
        public TextLayoutInfo Format
        {
            get { return format; }
            set
            {
                // Assigning the same instance does nothing. An equal but different instance keeps
                // the buffer and has its changed flag cleared, so Render won't rebuild because of
                // it.
                if (object.ReferenceEquals(format, value))
                    return;
                
                if (format != value)
                    bufferNeedsUpdate = true;
                else
                    value.ResetChanged();
                
                format = value;
            }
        }

        Color color = Color.Yellow;
        public Color Color
        {
            get { return color; }
            set
            {
                if (color == value)
                    return;

                color = value;
                bufferNeedsUpdate = true;
            }
        }

        BufferedSpriteBatch buffer = new BufferedSpriteBatch();
        bool bufferNeedsUpdate = true;

        public override int Render(IRenderWorkingSet renderingSet)
        {
            // Render is skipped when the drawing area doesn't overlap the screen rectangle from
            // (0, 0) to the camera resolution, or when there is no font or text; a pending rebuild
            // then waits for the next visible frame.
            if (!IsInsideView(renderingSet.Camera.Resolution))
                return 0;

            if ((font == null) || String.IsNullOrEmpty(text))
                return 0;

            // Format can be changed in place without going through the setter, so its own changed
            // flag is checked and cleared here.
            if (format.Changed)
            {
                bufferNeedsUpdate = true;
                format.ResetChanged();
            }

            if (bufferNeedsUpdate)
            {
                buffer.Reset();
                font.Draw(text, drawingArea, scale, color, format, buffer);
                bufferNeedsUpdate = false;
            }

            buffer.Run(renderingSet.RenderServices.UIRenderer.SpriteBatch);

            return 0;
        }

        private bool IsInsideView(Size resolution)
        {
            RectangleF bounds = new RectangleF(0, 0, resolution.Width, resolution.Height);
            return bounds.Intersects(drawingArea);
        }
    }
}
