using FFmpeg.AutoGen;
using SkiaSharp;

/// <summary>
/// The printer's camera stream: decoded with FFmpeg and handed to PreviewCallback frame by frame.
/// </summary>
sealed partial class SdcpPrinterClient
{
    /// <summary>
    /// Opens the stream at the URL (up to retryCount attempts, each waiting at most timeoutSeconds),
    /// then sets enabled and decodes video frames into BGRA bitmaps for PreviewCallback until
    /// enabled is cleared (video switched off) or the stream ends. Everything FFmpeg allocated is
    /// freed on the way out and enabled is cleared.
    /// </summary>
    private unsafe void CaptureVideo(string url)
    {
        AVFormatContext* format = null;
        AVCodecContext* decoder = null;
        AVFrame* frame = null;
        AVPacket* packet = null;
        SwsContext* scaler = null;
        try
        {
            int attempts = System.Math.Max(1, retryCount);
            for (int attempt = 0; attempt < attempts && format == null; attempt++)
            {
                AVDictionary* options = null;
                // FFmpeg takes the network timeout in microseconds.
                if (timeoutSeconds > 0)
                {
                    ffmpeg.av_dict_set(&options, "timeout", (timeoutSeconds * 1000000L).ToString(), 0);
                }
                AVFormatContext* opened = null;
                if (ffmpeg.avformat_open_input(&opened, url, null, &options) == 0)
                {
                    format = opened;
                }
                ffmpeg.av_dict_free(&options);
            }
            if (format == null || ffmpeg.avformat_find_stream_info(format, null) < 0)
            {
                return;
            }
            AVCodec* codec = null;
            int streamIndex = ffmpeg.av_find_best_stream(format, AVMediaType.AVMEDIA_TYPE_VIDEO, -1, -1, &codec, 0);
            if (streamIndex < 0 || codec == null)
            {
                return;
            }
            decoder = ffmpeg.avcodec_alloc_context3(codec);
            if (ffmpeg.avcodec_parameters_to_context(decoder, format->streams[streamIndex]->codecpar) < 0 || ffmpeg.avcodec_open2(decoder, codec, null) < 0)
            {
                return;
            }
            frame = ffmpeg.av_frame_alloc();
            packet = ffmpeg.av_packet_alloc();
            enabled = true;
            while (enabled && ffmpeg.av_read_frame(format, packet) >= 0)
            {
                if (packet->stream_index == streamIndex && ffmpeg.avcodec_send_packet(decoder, packet) == 0)
                {
                    while (enabled && ffmpeg.avcodec_receive_frame(decoder, frame) == 0)
                    {
                        int width = frame->width;
                        int height = frame->height;
                        scaler = ffmpeg.sws_getCachedContext(scaler, width, height, (AVPixelFormat)frame->format, width, height, AVPixelFormat.AV_PIX_FMT_BGRA, ffmpeg.SWS_BILINEAR, null, null, null);
                        // Each frame gets its own bitmap, since the receiver keeps it for display.
                        SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
                        byte*[] target = new byte*[] { (byte*)bitmap.GetPixels(), null, null, null };
                        int[] targetStride = new int[] { bitmap.RowBytes, 0, 0, 0 };
                        ffmpeg.sws_scale(scaler, frame->data.ToArray(), frame->linesize.ToArray(), 0, height, target, targetStride);
                        PreviewCallback?.Invoke(bitmap);
                    }
                }
                ffmpeg.av_packet_unref(packet);
            }
        }
        finally
        {
            enabled = false;
            if (scaler != null)
            {
                ffmpeg.sws_freeContext(scaler);
            }
            if (packet != null)
            {
                ffmpeg.av_packet_free(&packet);
            }
            if (frame != null)
            {
                ffmpeg.av_frame_free(&frame);
            }
            if (decoder != null)
            {
                ffmpeg.avcodec_free_context(&decoder);
            }
            if (format != null)
            {
                ffmpeg.avformat_close_input(&format);
            }
        }
    }
}
