// Stand-in for XNA 3.1: MathTypeConverter, placeholder of the Design namespace (only imported by the code).
using System.ComponentModel;

namespace Microsoft.Xna.Framework.Design
{
    /// <summary>Base of design-time converters for the math types.</summary>
    public class MathTypeConverter : ExpandableObjectConverter
    {
    }
}
