/*
 * Tests the ReadCustomString extension on BinaryReader, Utils.CopyToStream and
 * GameplayManager.RegisterComponent, using in-memory streams so every byte read and written can be
 * checked.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class UtilsTests : EngineTest
{
    [Fact]
    public void ReadCustomString_ReadsLengthPrefixedUtf8_AndStopsAfterIt()
    {
        MemoryStream data = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(data);
        byte[] text = Encoding.UTF8.GetBytes("Größe 5");
        // The length is the UTF-8 byte count, not the character count: ö and ß take two bytes
        // each, so seven characters make nine bytes.
        writer.Write((uint)text.Length);
        writer.Write(text);
        // Reading back the trailing int as 77 shows that the string read consumed exactly its
        // stated length.
        writer.Write(77);
        data.Position = 0;
        BinaryReader reader = new BinaryReader(data);

        Assert.Equal("Größe 5", reader.ReadCustomString());
        Assert.Equal(77, reader.ReadInt32());
    }

    [Fact]
    public void CopyToStream_CopiesExactlyTheCountThroughASmallBuffer()
    {
        MemoryStream source = new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
        MemoryStream target = new MemoryStream();

        // A 3-byte buffer moves the 7 bytes in chunks of 3, 3 and 1, leaving the source at
        // position 7.
        Utils.CopyToStream(source, target, new byte[3], 7);

        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7 }, target.ToArray());
        Assert.Equal(7, source.Position);
    }

    [Fact]
    public void CopyToStream_SourceEndingEarly_Throws()
    {
        MemoryStream target = new MemoryStream();
        // The copy runs on a task with a 5-second wait so the test ends even if the copy never
        // returns. Wait wraps the thrown exception in an AggregateException.
        Task copy = Task.Run(() => Utils.CopyToStream(new MemoryStream(new byte[] { 1, 2, 3 }), target, new byte[2], 7));

        Assert.IsType<EndOfStreamException>(Assert.Throws<AggregateException>(() => copy.Wait(5000)).InnerException);
        // The three bytes the source did have are written before the end of the stream is hit.
        Assert.Equal(new byte[] { 1, 2, 3 }, target.ToArray());
    }

    [Fact]
    public void RegisterComponent_AddsOnceThenReturnsTheSameComponent()
    {
        AudioSource first = GameplayManager.RegisterComponent<AudioSource>();
        AudioSource again = GameplayManager.RegisterComponent<AudioSource>();

        Assert.Same(first, again);
        Assert.Same(Singleton<GameplayManager>.Instance.gameObject, first.gameObject);
        Assert.Single(Singleton<GameplayManager>.Instance.GetComponents<AudioSource>());
    }
}
