/*
 * Round-trips a sample object graph through Binarizer's byte and file paths, with and without a
 * key, and checks that every field comes back as written. Sample builds a new object on each call,
 * so each comparison starts from equal values. AssertSame checks the scalars, the nulls, the
 * nested list, the dictionary and the timestamp. A second test covers failure: unreadable bytes
 * give the type's default, and a missing file throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameUtils;
using Xunit;

public class BinarizerTests
{
    public class Inner
    {
        public string m_label;
        public float m_ratio;
    }

    public class Saved
    {
        public int m_count;
        public long m_big;
        public double m_money;
        public bool m_flag;
        public string m_name;
        /// <summary>
        /// Sample never sets this field, so the round trip must keep an unset string null rather
        /// than turning it into an empty one.
        /// </summary>
        public string m_missing;
        public DateTime m_when;
        public int[] m_levels;
        public List<Inner> m_items = new List<Inner>();
        public Dictionary<string, double> m_table = new Dictionary<string, double>();
        /// <summary>
        /// Left null so AssertSame can check that a null nested object is read back as null.
        /// </summary>
        public Inner m_none;
    }

    static Saved Sample()
    {
        var saved = new Saved { m_count = 7, m_big = 1L << 40, m_money = 1.5e12, m_flag = true, m_name = "mine", m_when = new DateTime(2026, 12, 14, 10, 0, 0, DateTimeKind.Utc), m_levels = new[] { 1, 25, 100 } };
        saved.m_items.Add(new Inner { m_label = "a", m_ratio = 0.5f });
        saved.m_table["gold"] = 42;
        return saved;
    }

    static void AssertSame(Saved expected, Saved actual)
    {
        Assert.Equal(expected.m_count, actual.m_count);
        Assert.Equal(expected.m_big, actual.m_big);
        Assert.Equal(expected.m_money, actual.m_money);
        Assert.Equal(expected.m_flag, actual.m_flag);
        Assert.Equal(expected.m_name, actual.m_name);
        Assert.Null(actual.m_missing);
        Assert.Equal(expected.m_when, actual.m_when);
        Assert.Equal(expected.m_levels, actual.m_levels);
        Assert.Equal("a", actual.m_items[0].m_label);
        Assert.Equal(0.5f, actual.m_items[0].m_ratio);
        Assert.Equal(42, actual.m_table["gold"]);
        Assert.Null(actual.m_none);
    }

    [Fact]
    public void RoundTripWithAndWithoutKey()
    {
        byte[] plain = Binarizer.ToBinaryBytes(Sample());
        AssertSame(Sample(), Binarizer.FromBinaryBytes<Saved>(plain));

        // The key is an array of byte arrays of differing lengths, and the same key must be passed
        // to both the write and the read.
        var key = new[] { new byte[] { 3, 141, 59, 26 }, new byte[] { 5, 35, 89 } };
        byte[] scrambled = Binarizer.ToBinaryBytes(Sample(), 0, key);
        // Compares against an unkeyed write of an equal object, which shows that the key changes
        // the bytes written.
        Assert.NotEqual(Binarizer.ToBinaryBytes(Sample()), scrambled);
        AssertSame(Sample(), Binarizer.FromBinaryBytes<Saved>(scrambled, 0, key));

        string path = Path.GetTempFileName();
        Binarizer.ToBinary(Sample(), path, 0, key);
        AssertSame(Sample(), Binarizer.FromBinary<Saved>(path, 0, key));
        File.Delete(path);

        // An array of 1500 zero ints makes a far longer payload than Sample, and its length must
        // survive the round trip.
        var many = new Saved { m_levels = new int[1500] };
        Assert.Equal(1500, Binarizer.FromBinaryBytes<Saved>(Binarizer.ToBinaryBytes(many)).m_levels.Length);
    }

    [Fact]
    public void UnreadableBytesGiveDefaultAndMissingFileThrows()
    {
        // These two bytes are not a readable payload, so reading returns null, the default for a
        // class, instead of throwing as the missing file below does.
        Assert.Null(Binarizer.FromBinaryBytes<Saved>(new byte[] { 1, 9 }));
        Assert.Throws<FileNotFoundException>(() => Binarizer.FromBinary<Saved>(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin")));
    }
}
