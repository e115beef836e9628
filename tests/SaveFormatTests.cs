/*
 * Checks SaveData's string helpers and its binary serialization without starting the game. The
 * first test writes each dictionary type to a string and parses it back under a culture that uses
 * a comma as the decimal separator. It covers a negative int, a fractional float and empty arrays.
 * The second test sends a SaveData through BinaryFormatter with VersionDeserializationBinder and
 * compares its string fields.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Xunit;

public class SaveFormatTests
{
    [Fact]
    public void DictionaryStringsReadBackWhatTheyWrote()
    {
        var previous = Thread.CurrentThread.CurrentCulture;
        // This culture writes decimals with a comma, which the float and float-array cases must
        // survive. The previous culture is restored in finally even if an assertion fails.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            var ints = SaveData.StringToIntDict(SaveData.IntDictToString(new Dictionary<string, int> { { "Coins", 1250 }, { "Level", -2 } }));
            var floats = SaveData.StringToFloatDict(SaveData.FloatDictToString(new Dictionary<string, float> { { "HighScore", 123.5f } }));
            var bools = SaveData.StringToBoolDict(SaveData.BoolDictToString(new Dictionary<string, bool> { { "SHARE", true }, { "GAME20", false } }));
            var intArrays = SaveData.StringToIntArrayDict(SaveData.IntArrayDictToString(new Dictionary<string, int[]> { { "Ads", new[] { 0, 3 } }, { "Empty", new int[0] } }));
            var floatArrays = SaveData.StringToFloatArrayDict(SaveData.FloatArrayDictToString(new Dictionary<string, float[]> { { "Progress", new[] { 0.25f, 10f } } }));
            var boolArrays = SaveData.StringToBoolArrayDict(SaveData.BoolArrayDictToString(new Dictionary<string, bool[]> { { "Skins", new[] { true, false } }, { "None", new bool[0] } }));

            Assert.Equal(1250, ints["Coins"]);
            Assert.Equal(-2, ints["Level"]);
            Assert.Equal(123.5f, floats["HighScore"]);
            Assert.True(bools["SHARE"]);
            Assert.False(bools["GAME20"]);
            Assert.Equal(new[] { 0, 3 }, intArrays["Ads"]);
            Assert.Empty(intArrays["Empty"]);
            Assert.Equal(new[] { 0.25f, 10f }, floatArrays["Progress"]);
            Assert.Equal(new[] { true, false }, boolArrays["Skins"]);
            Assert.Empty(boolArrays["None"]);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = previous;
        }
    }

    [Fact]
    public void SaveDataWrittenWithTheBinderReadsBack()
    {
        // Array strings use a key, a colon, then '}' and each item followed by '|'.
        var save = new SaveData { ints = "Coins:7", boolArrays = "OpenedSkin:}True|False|" };
        var formatter = new BinaryFormatter { Binder = new VersionDeserializationBinder() };
        var stream = new MemoryStream();
        formatter.Serialize(stream, save);
        // Rewinds so Deserialize reads from the start of what was just written.
        stream.Position = 0;

        var read = (SaveData)formatter.Deserialize(stream);

        Assert.Equal("Coins:7", read.ints);
        Assert.Equal("OpenedSkin:}True|False|", read.boolArrays);
    }
}
