/*
 * Gives every protobuf-net message type a wire name, a byte encoder and a builder. A message class
 * X derives from GeneratedMessage<X, X.Builder> and nests a Builder that derives from
 * GeneratedBuilder<X, Builder>. The builder fills one X instance through its setters or MergeFrom,
 * and Build hands that instance out and starts a new one. ToByteArray encodes a message back to
 * bytes. Descriptor.FullName is built once per message type from the CLR type name.
 */
using System;
using System.IO;
using ProtoBuf;

namespace ptt
{
    /// <summary>
    /// 消息描述。FullName 为消息在协议中的全名（包名.消息名，如 "ptt.rr.LoginAck"），
    /// Pttpro 报文中的类型名即此名，接收方据此分发。
    /// </summary>
    public sealed class MessageDescriptor
    {
        internal MessageDescriptor(Type type)
        {
            //嵌套类型 X.Types.Y 的协议名为 X.Y
            FullName = type.FullName.Replace("+Types+", ".").Replace('+', '.');
        }

        public string FullName { get; private set; }
    }

    /// <summary>
    /// ptt 消息的公共部分（protobuf-net 编码）：X.Descriptor、ToByteArray()。
    /// </summary>
    public abstract class GeneratedMessage<TMessage, TBuilder>
        where TMessage : GeneratedMessage<TMessage, TBuilder>, new()
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>, new()
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type, so each message type gets
        /// its own descriptor, built on first use.
        /// </summary>
        private static readonly MessageDescriptor descriptor = new MessageDescriptor(typeof(TMessage));

        public static MessageDescriptor Descriptor
        {
            get { return descriptor; }
        }

        /// <summary>
        /// 编码为 protobuf 字节
        /// </summary>
        public byte[] ToByteArray()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The cast succeeds because each message class passes itself as TMessage, which
                // the constraint on TMessage relies on.
                Serializer.Serialize<TMessage>(ms, (TMessage)this);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// 消息构造器：new X.Builder()，SetXxx/AddXxx 赋值，MergeFrom(byte[]) 解码，Build() 得到消息。
    /// </summary>
    public abstract class GeneratedBuilder<TMessage, TBuilder>
        where TMessage : GeneratedMessage<TMessage, TBuilder>, new()
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>, new()
    {
        /// <summary>
        /// The Builder subclasses write straight into this instance. They can reach the message's
        /// private setters and private lists because each Builder is nested inside its message
        /// class.
        /// </summary>
        protected TMessage result = new TMessage();

        /// <summary>
        /// 把 protobuf 字节合并进正在构造的消息（重复字段追加，其余字段覆盖）
        /// </summary>
        public TBuilder MergeFrom(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                // Merge decodes into the existing instance. Fields the builder already set survive
                // unless the data carries them again. A null array makes the MemoryStream
                // constructor throw ArgumentNullException.
                result = Serializer.Merge<TMessage>(ms, result);
            }
            return (TBuilder)this;
        }

        /// <summary>
        /// 取得构造好的消息，构造器重新开始一条新消息
        /// </summary>
        public TMessage Build()
        {
            TMessage built = result;
            // Swapping in a fresh instance means later setter calls cannot change a message
            // already handed out, so one builder can produce several messages in turn.
            result = new TMessage();
            return built;
        }
    }
}
