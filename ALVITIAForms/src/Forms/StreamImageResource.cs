/*
 * Wraps a stream-producing function as an image. Each instance gets a running number that appears
 * in its identifier and ToString.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class StreamImageResource : ImageResource
	{
		private readonly Func<Stream> _stream_func;
    
		private static long _max_id;
		private readonly long _id;



		public StreamImageResource(Func<Stream> stream_func)
		{
			// Increments a shared static counter, so the first instance gets 1 and the next gets
			// 2.
			_id = _max_id = _max_id + 1;

			_stream_func = stream_func;
		}

    

		public override string GetIdentifier() => $"stream: {_id}";

		public override ImageSource ToImageSource(Wrapper wrapper)
		{
			// The function itself is passed on, so each load of the image can open a fresh stream.
			return ImageSource.FromStream(_stream_func);
		}

    
		public override string ToString() => $"[{nameof(StreamImageResource)}: {_id}]";
	}
}
