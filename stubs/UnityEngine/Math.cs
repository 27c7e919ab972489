// Stand-in for the Unity engine, not the engine: its vectors, rotations, colours and maths.
using System;

namespace UnityEngine;

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 up => new(0, 1, 0);
	public static Vector3 right => new(1, 0, 0);
	public static Vector3 forward => new(0, 0, 1);
	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => (float)Math.Sqrt(sqrMagnitude);
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
	public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
	/// <summary>
	/// Prints up to two decimals and drops trailing zeros, such as (1, 0.5, 0); Unity prints a
	/// fixed number of decimals.
	/// </summary>
	public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new(0, 0, 0, 1);
	// Turns about z, then x, then y, as Unity does.
	public static Quaternion Euler(Vector3 e) => Axis(Vector3.up, e.y) * Axis(Vector3.right, e.x) * Axis(Vector3.forward, e.z);
	static Quaternion Axis(Vector3 a, float angle) {
		double half = angle * Mathf.Deg2Rad / 2;
		float s = (float)Math.Sin(half);
		return new(a.x * s, a.y * s, a.z * s, (float)Math.Cos(half));
	}
	public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
	public static Quaternion operator *(Quaternion a, Quaternion b) => new(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
		return new(r.x, r.y, r.z);
	}
	public Vector3 eulerAngles => new(
		Degrees(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
		Degrees(Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
		Degrees(Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));
	static float Degrees(double radians) => Mathf.Repeat((float)radians * Mathf.Rad2Deg, 360);
}

public static class Mathf {
	public const float Rad2Deg = 57.29578f, Deg2Rad = 0.017453292f;
	public static float Abs(float f) => Math.Abs(f);
	public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	/// <summary>
	/// Unlike Unity's Mathf.Repeat, this stub does not clamp the result to the range 0 to length.
	/// </summary>
	public static float Repeat(float t, float length) => t - (float)Math.Floor(t / length) * length;
}

public static class Random {
	static System.Random random = new();
	public static int Range(int min, int max) => random.Next(min, max);
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color white => new(1, 1, 1);
	public static Color black => new(0, 0, 0);
	public static Color green => new(0, 1, 0);
	public static Color red => new(1, 0, 0);
	public static Color operator *(Color p, Color q) => new(p.r * q.r, p.g * q.g, p.b * q.b, p.a * q.a);
	/// <summary>
	/// Prints channels as plain floats, such as RGBA(1, 1, 1, 1); Unity prints three fixed
	/// decimals.
	/// </summary>
	public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public bool Contains(Vector3 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
}
