/*
 * Pairs a user-set relative z-order with an absolute value that Form computes. Equality, hashing
 * and the comparison operators use only the absolute value, so two distinct instances with equal
 * absolute values compare equal.
 */
namespace SyroZo.UI.Forms
{
	public class ZOrder
	{
		private int relativeValue;
		private float absoluteValue;

		public int RelativeValue
		{
			get
			{
				return relativeValue;
			}
			set
			{
				relativeValue = value;
			}
		}

		public float AbsoluteValue
		{
			get
			{
				return absoluteValue;
			}
			internal set
			{
				absoluteValue = value;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj.GetType() != this.GetType())
				return false;

			return (ZOrder)obj == this;
		}

		public override int GetHashCode()
		{
			// The hash follows the absolute value, which Form recomputes on every update.
			return AbsoluteValue.GetHashCode();
		}

		public static bool operator ==(ZOrder zOrder1, ZOrder zOrder2)
		{
			return zOrder1.AbsoluteValue == zOrder2.AbsoluteValue;
		}

		public static bool operator !=(ZOrder zOrder1, ZOrder zOrder2)
		{
			return zOrder1.AbsoluteValue != zOrder2.AbsoluteValue;
		}

		public static bool operator >(ZOrder zOrder1, ZOrder zOrder2)
		{
			return zOrder1.AbsoluteValue > zOrder2.AbsoluteValue;
		}

		public static bool operator <(ZOrder zOrder1, ZOrder zOrder2)
		{
			return zOrder1.AbsoluteValue < zOrder2.AbsoluteValue;
		}
	}
}
