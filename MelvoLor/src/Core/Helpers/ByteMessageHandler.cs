/*
 * Splits a received byte stream into UTF-8 strings, each framed by a 4-byte big-endian length
 * prefix. Each call trims the read buffer to the count actually received and puts any bytes kept
 * from earlier calls in front of it. It then either returns complete messages, recursing on
 * surplus bytes, or keeps an incomplete frame in _temp for the next call. That leftover state
 * lives in the instance, so one instance should serve one stream, with chunks passed in arrival
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

namespace MelvoLor.Core.Helpers
{
    public class ByteMessageHandler
    {
        const int BufferSize = 64 * 1024;

        /// <summary>
        /// Bytes of an unfinished frame, header included; _tempLength counts how many of them are
        /// valid.
        /// </summary>
        private byte[] _temp = new byte[BufferSize];

        private int _tempLength  = 0;

        const int HeaderLength = 4;

        //单条消息长度的上限
        const int MaxMessageLength = 16 * 1024 * 1024;

        /// <summary>
        /// Returns every message completed by this chunk, which may be none.
        /// </summary>
        public string[] GetActualString(byte[] input, int length)
        {
            return GetActualString(input, length, null);
        }

        /// <summary>
        /// outputList is passed down through the recursive calls, so all messages decoded from one
        /// chunk come back in a single array.
        /// </summary>
        private string[] GetActualString(byte[] input, int inputLength, List<string>  outputList)
        {
            if (outputList == null)
                outputList = new List<string>();

            //实际接收到的字节数是length，而我得到的byte长度是BufferSze，所以必须进行一次截取
            var lengthHandled = new byte[inputLength];
            Array.Copy(input, lengthHandled, inputLength);
            input = lengthHandled;

            // For example, 6 cached bytes (a header saying 10, plus 2 body bytes) followed by 8
            // new bytes give 14 bytes, a 10-byte body and an exact match.
            if (_tempLength != 0)
            {
                //传入的数组长度是BufferSize，所以需要重新构造一个当前数组，长度是start + length
                var newinput = new byte[_tempLength + inputLength];

                //把缓存中的内容附加到input开头
                Array.Copy(_temp, newinput, _tempLength);

                //把本次的内容附加到input后
                Array.Copy(input, 0, newinput, _tempLength, inputLength);
                
                //把input指向此实际数组
                input = newinput;
                inputLength = _tempLength + inputLength;
            }


            //先进行验证
            if (Match(input))
            {
                //如果验证ok
                //检查头四个字节的值,判断实际字符总长度
                var messageLength = GetMessageLength(input);

                //超过上限的长度不再缓存，抛出异常由调用方断开连接
                if (messageLength > MaxMessageLength)
                    throw new InvalidDataException("消息长度超出上限：" + messageLength);

                //获得本次实际字符数组
                var workinput = new byte[input.Length - HeaderLength];
                // The body may also hold the start of later frames, which the branches below
                // separate out.
                Array.Copy(input, HeaderLength, workinput, 0, input.Length - HeaderLength);

                //检查本次消息长度是否正确
                if (workinput.Length == messageLength)
                {
                    //正确的话
                    //转换成string,添加到一个List里
                    outputList.Add(System.Text.Encoding.UTF8.GetString(workinput));

                    //最后要初始化temp
                    _temp = new byte[0];

                    _tempLength = 0;
                }
                else if (workinput.Length < messageLength)
                {
                    //少了
                    //放入缓存
                    _temp = input;
                    // The whole input is kept, header included, so the next call reads the prefix
                    // again once more bytes arrive.
                    _tempLength = inputLength;
                    //等待下一次的数据到来
                }
                else if (workinput.Length > messageLength)
                {
                    //多了
                    //取出一条消息
                    var newwork = new byte[messageLength];
                    // With a header of 5 and a 12-byte body, the first 5 bytes are decoded and the
                    // remaining 7 are fed back through this method. The cache is cleared first, so
                    // the recursion starts from an empty cache.
                    Array.Copy(workinput, 0, newwork, 0, messageLength);
                    outputList.Add(System.Text.Encoding.UTF8.GetString(newwork));

                    //最后要初始化temp
                    _temp = new byte[0];
                    _tempLength = 0;
                    var remainingMessage = new byte[workinput.Length - messageLength];
                    Array.Copy(workinput, messageLength, remainingMessage, 0, workinput.Length - messageLength);

                    //处理剩余的消息
                    GetActualString(remainingMessage, remainingMessage.Length, outputList);
                }
            }
            else
            {
                //说明是残端的消息
                //放入缓存
                _temp = input;
                // Four bytes or fewer cannot yet be read as a frame, so they wait in the cache.
                _tempLength = inputLength;
            }

            return outputList.ToArray();
        }


        /// <summary>
        /// 验证消息的合法性
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool Match(byte[] input)
        {
            //条件1：input.Lenth必须大于4

            if (!(input.Length > HeaderLength))
            {
                // Requires at least one byte past the header, so a header that arrives alone is
                // cached rather than decoded.
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 获得消息总长度
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private int GetMessageLength(byte[] input)
        {
            var lengthBuffer = new byte[HeaderLength];

            Array.Copy(input, 0, lengthBuffer, 0, HeaderLength);

            var ActualLength = BitConverter.ToInt32(lengthBuffer, 0);

            // BitConverter reads in host order and the prefix is big-endian, so this swaps it on
            // little-endian hosts; bytes 00 00 01 00 give 256.
            var lengthToHost = IPAddress.NetworkToHostOrder(ActualLength);

            return lengthToHost;
        }
    }
}
