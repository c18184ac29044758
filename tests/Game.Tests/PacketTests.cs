/*
 * Checks the frames PACKET_BASE writes and reads: a u32 length, a u32 packet id, then the fields,
 * decoded in order as each Decode call moves the reader's offset.
 */
using GAME_COMMONHEADPACKET;
using GAME_PACKET_DATA;
using GAME_PROTOCOL;
using Xunit;

public class PacketTests
{
    // The world server reads every client packet as: u32 length, u32 TCP_PACKET id, then the fields.
    [Fact]
    public void ClientPacketCarriesItsLengthIdAndFields()
    {
        PKT_C_EMOTICON packet = new PKT_C_EMOTICON().Init(7);
        packet.InsertPacketLen();
        byte[] frame = packet.GetPacket();

        PACKET_BASE reader = new PACKET_BASE();
        // 12 is the whole frame: 4 bytes of length, 4 of id and 4 for the int 7.
        Assert.Equal(12u, reader.DecodeTuint(frame));
        Assert.Equal((uint)TCP_PACKET.C_EMOTICON, reader.DecodeTuint(frame));
        Assert.Equal(7, reader.DecodeTint(frame));
        Assert.Equal(12, packet.GetPacketLen());
    }

    [Fact]
    public void StringsAreCountedInUtf16Bytes()
    {
        PACKET_BASE writer = new PACKET_BASE(TCP_PACKET.C_LOGIN);
        writer.Encode(42UL);
        writer.EncodeTstring("né");
        writer.EncodeTstring(string.Empty);
        writer.InsertPacketLen();

        PACKET_BASE reader = new PACKET_BASE();
        reader.MasterDecode(writer.GetPacket());
        Assert.Equal(42UL, reader.DecodeTulong(writer.GetPacket()));
        Assert.Equal("né", reader.DecodeTstring(writer.GetPacket()));
        Assert.Equal(string.Empty, reader.DecodeTstring(writer.GetPacket()));
        // 24 bytes read: 8 of header, 8 of ulong, then "né" as a 2 byte count plus 4 UTF-16 bytes,
        // and the empty string as its count alone.
        Assert.Equal(8 + 8 + 2 + 4 + 2, reader.m_uiOffset);
    }
}
