// Working replacement for CodeStage.AntiCheat.ObscuredTypes (Anti-Cheat Toolkit): each value is kept
// in memory XOR-ed with a random per-instance key; default(T) decrypts to 0 / false.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Increment and decrement are the only operators defined here, with other arithmetic going
	/// through the implicit conversion to int, and nothing detects tampering, which the toolkit's
	/// types report to its cheating detector.
	/// </summary>
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		int key, hidden;
		ObscuredInt(int value) { key = Random.Shared.Next(); hidden = value ^ key; }
		public int GetDecrypted() => hidden ^ key;
		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt value) => value.GetDecrypted();
		public static ObscuredInt operator ++(ObscuredInt value) => value.GetDecrypted() + 1;
		public static ObscuredInt operator --(ObscuredInt value) => value.GetDecrypted() - 1;
		public bool Equals(ObscuredInt other) => GetDecrypted() == other.GetDecrypted();
		public override bool Equals(object obj) => obj is ObscuredInt other && Equals(other);
		public override int GetHashCode() => GetDecrypted().GetHashCode();
		public override string ToString() => GetDecrypted().ToString();
	}

	public struct ObscuredLong : IEquatable<ObscuredLong>
	{
		long key, hidden;
		ObscuredLong(long value) { key = Random.Shared.NextInt64(); hidden = value ^ key; }
		public long GetDecrypted() => hidden ^ key;
		public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
		public static implicit operator long(ObscuredLong value) => value.GetDecrypted();
		public bool Equals(ObscuredLong other) => GetDecrypted() == other.GetDecrypted();
		public override bool Equals(object obj) => obj is ObscuredLong other && Equals(other);
		public override int GetHashCode() => GetDecrypted().GetHashCode();
		public override string ToString() => GetDecrypted().ToString();
	}

	public struct ObscuredDouble : IEquatable<ObscuredDouble>
	{
		long key, hidden;
		ObscuredDouble(double value) { key = Random.Shared.NextInt64(); hidden = BitConverter.DoubleToInt64Bits(value) ^ key; }
		public double GetDecrypted() => BitConverter.Int64BitsToDouble(hidden ^ key);
		public static implicit operator ObscuredDouble(double value) => new ObscuredDouble(value);
		public static implicit operator double(ObscuredDouble value) => value.GetDecrypted();
		public bool Equals(ObscuredDouble other) => GetDecrypted().Equals(other.GetDecrypted());
		public override bool Equals(object obj) => obj is ObscuredDouble other && Equals(other);
		public override int GetHashCode() => GetDecrypted().GetHashCode();
		public override string ToString() => GetDecrypted().ToString();
		public string ToString(string format) => GetDecrypted().ToString(format);
	}

	public struct ObscuredFloat : IEquatable<ObscuredFloat>
	{
		int key, hidden;
		ObscuredFloat(float value) { key = Random.Shared.Next(); hidden = BitConverter.SingleToInt32Bits(value) ^ key; }
		public float GetDecrypted() => BitConverter.Int32BitsToSingle(hidden ^ key);
		public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
		public static implicit operator float(ObscuredFloat value) => value.GetDecrypted();
		public bool Equals(ObscuredFloat other) => GetDecrypted().Equals(other.GetDecrypted());
		public override bool Equals(object obj) => obj is ObscuredFloat other && Equals(other);
		public override int GetHashCode() => GetDecrypted().GetHashCode();
		public override string ToString() => GetDecrypted().ToString();
	}

	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		int key, hidden;
		ObscuredBool(bool value) { key = Random.Shared.Next(); hidden = (value ? 1 : 0) ^ key; }
		public bool GetDecrypted() => (hidden ^ key) != 0;
		public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
		public static implicit operator bool(ObscuredBool value) => value.GetDecrypted();
		public bool Equals(ObscuredBool other) => GetDecrypted() == other.GetDecrypted();
		public override bool Equals(object obj) => obj is ObscuredBool other && Equals(other);
		public override int GetHashCode() => GetDecrypted().GetHashCode();
		public override string ToString() => GetDecrypted().ToString();
	}
}
