/*
 * Exercises the tables that map a command and a number to the sockets waiting for its answer. Add
 * returns true only when the first socket subscribes to a pair, which marks when a request should
 * go out. A repeat subscription by any socket returns false until every subscriber has been
 * removed. SendCmd can also drop everything for one number or one socket, and Contains hands out a
 * list that later changes to the table leave alone.
 */
using System.Net.Sockets;
using weldeTo.weldeTo.MySocket;
using Xunit;

namespace Tests.MySocket
{
    public class SendTableTests
    {
        /// <summary>
        /// Unconnected sockets, used only as distinct subscribers.
        /// </summary>
        static Socket NewSocket()
        {
            return new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        [Fact]
        public void FirstSubscriberForwardsARepeatDoesNot()
        {
            Socket a = NewSocket(), b = NewSocket();
            SendCmd cmd = new SendCmd();
            Assert.True(cmd.Add(0x72, "S1", a));
            Assert.False(cmd.Add(0x72, "S1", b));
            Assert.False(cmd.Add(0x72, "S1", a));
            Assert.True(cmd.Add(0x74, "S1", a));
            // Two entries, a and b: the repeated add of a does not list it twice.
            Assert.Equal(2, cmd.Contains(0x72, "S1").Count);

            UserSendCmd user = new UserSendCmd();
            Assert.True(user.Add(0x72, "S1", a));
            Assert.False(user.Add(0x72, "S1", b));
            Assert.False(user.Add(0x72, "S1", a));
            Assert.True(user.Add(0x72, "S2", a));
            // Removing a and then b empties S1, while the S3 removal names a pair that was never
            // added.
            user.Remove(0x72, "S1", a);
            user.Remove(0x72, "S1", b);
            user.Remove(0x72, "S3", a);
            Assert.True(user.Add(0x72, "S1", b)); // 全部移除后重新转发
            Assert.True(user.Add(0x72, "S3", a));
        }

        [Fact]
        public void Command114ClearsTheChannelSuffixes()
        {
            Socket a = NewSocket();
            SendCmd cmd = new SendCmd();
            for (int i = 0; i < 4; i++)
            {
                // Numbers S100 to S103, the index padded to two digits, all under command 114.
                cmd.Add(114, "S1" + i.ToString().PadLeft(2, '0'), a);
            }
            cmd.Add(0x80, "S1", a);
            // Removing by number also drops the command-114 entries for S1 followed by a two-digit
            // suffix, as the checks below show.
            cmd.Remove("S1");
            Assert.Null(cmd.Contains(114, "S100"));
            Assert.Null(cmd.Contains(114, "S103"));
            Assert.Null(cmd.Contains(0x80, "S1"));
            Assert.Equal(0, cmd.Count());
        }

        [Fact]
        public void RemovalBySocketKeepsOtherSubscribers()
        {
            Socket a = NewSocket(), b = NewSocket();
            SendCmd cmd = new SendCmd();
            cmd.Add(0x72, "S1", a);
            cmd.Add(0x72, "S1", b);
            cmd.Add(0x80, "S2", a);
            var handedOut = cmd.Contains(0x72, "S1");
            cmd.Remove(a);
            Assert.Equal(new[] { b }, cmd.Contains(0x72, "S1"));
            Assert.Equal(new[] { a, b }, handedOut); // 交出的列表不随表改变, 调用方可在锁外遍历
            Assert.Null(cmd.Contains(0x80, "S2"));
            Assert.Equal(1, cmd.Count());

            // 最后一个连接移除时, 该号码的表项一起删除
            Assert.False(cmd.Remove(0x72, "S1", NewSocket()));
            // Only b, the last real subscriber, returns true, since the fresh socket above was
            // never in the list.
            Assert.True(cmd.Remove(0x72, "S1", b));
            Assert.Equal(0, cmd.Count());
        }
    }
}
