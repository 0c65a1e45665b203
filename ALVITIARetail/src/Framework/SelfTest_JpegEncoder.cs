/*
 * Defines a self test that, once its page appears, fills a 100x100 four-channel buffer with random
 * bytes and JPEG-encodes it into memory. It reports true if encoding completes, or logs the
 * exception text and reports false. The definition class builds the page in _createPage and wires
 * the page's callbacks to the base class's SendResult and AppendLog, so the navigation done by
 * StartAsync ends in a reported result.
 */
using System;
using System.IO;
using ALVITIA.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Framework
{
    internal class SelfTest_JpegEncoder : SelfTestDefinition
    {
        public SelfTest_JpegEncoder(IWindowContext window_context)
            : base(window_context)
        {
        }

        public override string Name => "Jpeg Encoder";

        public override string Description => "Test the jpeg encoder with a random 100x100 image bffer.";

        public override bool ExpectedOutcome => true;

        public override bool IsEnabled => false;

        public override bool IsTopLevel => true;

        public override bool IsExecutableByItself => true;

        public override int TimoutSeconds => 20;

        protected override BasePageControl _createPage()
        {
            return new SelfTest_JpegEncoderPage(_window_context, on_result: b => SendResult(b), on_log: l => AppendLog(l));
        }
    }

    internal class SelfTest_JpegEncoderPage : BasePageControl
    {
        public SelfTest_JpegEncoderPage(IWindowContext window_context, Action<bool> on_result,
            Action<string> on_log)
            : base(window_context, "Jpeg Encoder Test Page")
        {
            IsDeserializable = false;

            // The handler runs the encode when the page appears; any exception it throws is
            // caught, logged as text and reported as a failure.
            Appeared.Add(999, () =>
            {
                try
                {
                    _encode();
                    on_result(true);
                }
                catch (Exception e)
                {
                    on_log($"{e}");
                    on_result(false);
                }
            });
        }

        private void _encode()
        {
            var width = 100;
            var height = 100;
            // Four bytes per pixel: 4 * 100 * 100 = 40000 bytes.
            var data = new byte[4 * width * height];
            var buf = new ImageBuffer(new ImageData(){ ByteArray = data}, width, height);
            var rand = new Random();
            for (var i = 0; i < 4 * width * height; i++)
            {
                // The modulo yields byte values from 0 to 254.
                buf.Data.ByteArray[i] = (byte) (rand.Next()%255);
            }

            var stream = new MemoryStream();
            var destination = new JpegEncoder.StreamDestinationBuffer(stream);
            JpegEncoder.Encode(buf.Data.ByteArray, buf.Width, buf.Height, 4, quality: 1, destination);
            var bytes = stream.ToArray();
        }
    }
}
