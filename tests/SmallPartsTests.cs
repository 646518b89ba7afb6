/*
 * Small tests for helpers: an XML round trip of SerializableDictionary, ToDescription labels with
 * a fallback, SubArray bounds checking, and a BackgroundBeep that must not block its caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Common;
using Xunit;

namespace Common.Tests
{
    public class SerializableDictionaryTests
    {
        /// <summary>
        /// Serializes the dictionary to a string and reads it back with the same XmlSerializer.
        /// </summary>
        private static SerializableDictionary<string, int> RoundTrip(SerializableDictionary<string, int> dict)
        {
            var serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            var writer = new StringWriter();
            serializer.Serialize(writer, dict);
            return (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        [Fact]
        public void RoundTripsThroughXmlSerializer()
        {
            var dict = new SerializableDictionary<string, int> { { "Q1", 16 }, { "Q3", 2500 } };
            var back = RoundTrip(dict);
            Assert.Equal(2, back.Count);
            Assert.Equal(16, back["Q1"]);
            Assert.Equal(2500, back["Q3"]);
            // An empty dictionary must also survive the round trip and come back empty.
            Assert.Empty(RoundTrip(new SerializableDictionary<string, int>()));
        }
    }

    public class DescriptionTests
    {
        [Fact]
        public void ToDescription_GivesLabelOrFallsBackToName()
        {
            // pulse has its own label, while Count has none and falls back to its enum name.
            Assert.Equal("imp.", Unit.pulse.ToDescription());
            Assert.Equal("Count", Unit.Count.ToDescription());
        }
    }

    public class ExtensionsTests
    {
        [Fact]
        public void SubArray_CopiesRangeAndThrowsPastEnd()
        {
            float[] a = { 1f, 2f, 3f, 4f };
            Assert.Equal(new[] { 2f, 3f }, a.SubArray(1, 2));
            // Start 3 with length 2 runs past the four elements and throws ArgumentException
            // instead of returning a shorter array.
            Assert.Throws<ArgumentException>(() => a.SubArray(3, 2));
        }
    }

    public class BackgroundBeepTests
    {
        [Fact]
        public void Beep_ReturnsWithoutWaitingForTheTone()
        {
            // Two beeps in a row must return within 200 ms, so Beep must not wait for the tone to
            // finish.
            var watch = Stopwatch.StartNew();
            BackgroundBeep.Beep();
            BackgroundBeep.Beep();
            Assert.True(watch.ElapsedMilliseconds < 200, watch.ElapsedMilliseconds + " ms");
        }
    }
}
