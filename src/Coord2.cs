/*
 * Integer 2D coordinate value type with vector-style arithmetic and implicit conversions to and
 * from Unity's Vector2 and Vector3. Float results from scaling, division, clamping, Set and
 * conversion pass through ToInt, so the static TRUNCATE_TO_INT flag decides, for all of them at
 * once, whether fractions are cut toward zero or rounded. Angle and ClampMagnitude work through
 * Vector2 and come back through that same conversion.
 */
using System;
using UnityEngine;

[Serializable]
public struct Coord2
{
	public int x;
	public int y;

	public Coord2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static Coord2 one { get { return new Coord2(1, 1); } }
	public static Coord2 zero { get { return new Coord2(0, 0); } }

	public float magnitude { get { return Mathf.Sqrt (sqrMagnitude); } }
	/// <summary>
	/// The sum is computed in int before widening to float, so (3, 4) gives 25 and magnitude gives
	/// 5.
	/// </summary>
	public float sqrMagnitude { get { return x * x + y * y; } }

	public static float Angle(Coord2 from, Coord2 to)
	{
		return Vector2.Angle (new Vector2 (from.x, from.y), new Vector2 (to.x, to.y));
	}
	public static Coord2 ClampMagnitude(Coord2 vector, float maxLength)
	{
		Vector2 val = Vector2.ClampMagnitude (new Vector2 (vector.x, vector.y), maxLength);
		// The clamped components go back through ToInt, so clamping (3, 4) to length 2 gives (1.2,
		// 1.6), which becomes (1, 1) with truncation and (1, 2) with rounding.
		return new Coord2 (ToInt (val.x), ToInt (val.y));
	}
	public static float Distance(Coord2 a, Coord2 b) { return (b - a).magnitude; }
	public static float Dot(Coord2 lhs, Coord2 rhs)
	{
		return (lhs.x * rhs.x + lhs.y * rhs.y);
	}
	public static Coord2 Max(Coord2 lhs, Coord2 rhs)
	{
		return new Coord2 (Mathf.Max (lhs.x, rhs.x), Mathf.Max (lhs.y, rhs.y));
	}
	public static Coord2 Min(Coord2 lhs, Coord2 rhs)
	{
		return new Coord2 (Mathf.Min (lhs.x, rhs.x), Mathf.Min (lhs.y, rhs.y));
	}
	public static Coord2 Scale(Coord2 a, Coord2 b) { return new Coord2 (a.x * b.x, a.y * b.y); }
  
	public static float SqrMagnitude(Coord2 a) { return a.sqrMagnitude; }
  
	public override bool Equals(object other)
	{
		if (other is Coord2)
		{
			Coord2 o = (Coord2)other;
			return (x == o.x && y == o.y);
		}
		return false;
	}
  
	public override int GetHashCode ()
	{
		return x * y;
	}

	public void Scale(Coord2 scale)
	{
		this = Scale (this, scale);
	}
		
	public void Set(Coord2 newCoord)
	{
		this.x = newCoord.x;
		this.y = newCoord.y;
	}
		
	public void Set(int new_x, int new_y)
	{
		this.x = new_x;
		this.y = new_y;
	}

	public void Set(float new_x, float new_y)
	{
		this.Set (ToInt (new_x), ToInt (new_y));
	}

	public float SqrMagnitude() { return SqrMagnitude(this); }
  
	public override string ToString ()
	{
		return "";
	}

	public static implicit operator Coord2(Vector2 v)
	{
		return new Coord2(ToInt(v.x), ToInt(v.y));
	}

	public static implicit operator Vector2(Coord2 v)
	{
		return new Vector2(v.x, v.y);
	}

	public static implicit operator Coord2(Vector3 v)
	{
		return new Coord2(ToInt(v.x), ToInt(v.y));
	}

	public static implicit operator Vector3(Coord2 v)
	{
		return new Vector3(v.x, v.y, 0);
	}

	public static bool operator == (Coord2 lhs, Coord2 rhs)
	{
		return lhs.Equals(rhs);
	}

	public static bool operator != (Coord2 lhs, Coord2 rhs)
	{
		return !(lhs == rhs);
	}
  
	public static Coord2 operator + (Coord2 a, Coord2 b)
	{
		return new Coord2(a.x + b.x, a.y + b.y);
	}
  
	public static Coord2 operator - (Coord2 a, Coord2 b)
	{
		return new Coord2(a.x - b.x, a.y - b.y);
	}
  
	public static Coord2 operator - (Coord2 a)
	{
		return zero - a;
	}

	public static Coord2 operator / (Coord2 a, float d)
	{
		// With truncation, (7, -7) / 2 gives (3, -3) because the cast cuts toward zero. With
		// rounding it gives (4, -4).
		return new Coord2(ToInt(a.x / d), ToInt(a.y / d));
	}

	public static Coord2 operator * (Coord2 a, float d)
	{
		return new Coord2(ToInt(a.x * d), ToInt(a.y * d));
	}
  
	public static Coord2 operator * (float d, Coord2 a)
	{
		return a * d;
	}

	/// <summary>
	/// This flag is static, so changing it at runtime changes every later conversion for every
	/// Coord2.
	/// </summary>
	public static bool TRUNCATE_TO_INT = true;
  
	public static int ToInt(float f)
	{
		if (TRUNCATE_TO_INT) {
			return (int)f;
		}
		return Mathf.RoundToInt(f);
	}

	public static int Modulo(int x, int m)
	{
		int r = x % m;
		// C# % keeps the sign of x, so -1 % 4 is -1; adding m maps it to 3, which puts the result
		// in [0, m) for positive m. An m of zero throws DivideByZeroException.
		return r < 0 ? r + m : r;
	}
}
