/*
 * Ping and Pong carry no fields, so the receiver acts on the message type name alone.
 */
using ProtoBuf;

//连接保活：服务器发 Ping，客户端回 Pong；客户端按 TCPHeartbeatTime 周期发 Ping 作心跳
namespace ptt.net
{
    [ProtoContract]
    public sealed class Ping : GeneratedMessage<Ping, Ping.Builder>
    {
        public sealed class Builder : GeneratedBuilder<Ping, Builder> { }
    }

    [ProtoContract]
    public sealed class Pong : GeneratedMessage<Pong, Pong.Builder>
    {
        public sealed class Builder : GeneratedBuilder<Pong, Builder> { }
    }
}
