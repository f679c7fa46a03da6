/*
 * Tests transcription end to end on a generated WAV file: 32 seconds of 16-bit mono PCM with three
 * tone bursts, fed to a model loaded from a one-byte file. Each test loads its own model through
 * Exports.createFactory, and transcribe collects the segments the model pushes into a Destination.
 * The expected results treat each burst as one word named after its pitch, grouped into 30-second
 * windows. Other tests cover the language list, capture devices, file info and game-chat sessions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Whisper.ViewModels;
using Xunit;

namespace Whisper.Tests
{
	public class TranscribeTests
	{
		static string tempPath(string name)
			=> Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + name);

		/// <summary>
		/// 16-bit mono PCM at 16 kHz: silence with sine bursts (start, length in seconds, pitch).
		/// </summary>
		static string wav(double seconds, params (double start, double length, int hz)[] tones)
		{
			const int rate = 16000;
			// The sample count is (int)(seconds * rate), so 32 s gives 512000 samples; a tone that
			// ends past that would index outside the array.
			var samples = new short[(int)(seconds * rate)];
			foreach (var t in tones)
				for (int i = (int)(t.start * rate); i < (int)((t.start + t.length) * rate); i++)
					samples[i] = (short)(16000 * Math.Sin(2 * Math.PI * t.hz * i / rate));
			string path = tempPath(".wav");
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF"));
				// The RIFF size excludes the 8-byte RIFF header: 36 bytes of headers after it plus
				// 2 bytes per sample.
				w.Write(36 + samples.Length * 2);
				w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				w.Write(16);
				w.Write((short)1);
				w.Write((short)1);
				w.Write(rate);
				// The byte rate and block align follow from one channel of 2-byte samples.
				w.Write(rate * 2);
				w.Write((short)2);
				w.Write((short)16);
				w.Write(Encoding.ASCII.GetBytes("data"));
				w.Write(samples.Length * 2);
				foreach (short s in samples)
					w.Write(s);
			}
			return path;
		}

		/// <summary>
		/// The bursts start at 0.5 s, 1.5 s and 31 s; the last one falls in the second 30-second
		/// window, as the segment test expects.
		/// </summary>
		static readonly string speech = wav(32, (0.5, 0.5, 440), (1.5, 0.3, 1000), (31, 0.5, 250));

		static iWhisperTranscribe model()
		{
			string path = tempPath(".bin");
			// loadModel accepts a one-byte file here; a path that doesn't exist throws
			// FileNotFoundException instead.
			File.WriteAllBytes(path, new byte[1]);
			return Exports.createFactory().loadModel(path);
		}

		sealed class Destination : iTextDestination
		{
			public readonly List<Segment> segments = new List<Segment>();
			public void addSegments(IReadOnlyList<Segment> batch) => segments.AddRange(batch);
			public void Dispose() { }
		}

		static List<Segment> transcribe(TranscribeOptions options, int stream = 0)
		{
			var destination = new Destination();
			model().transcribeFile(new InputFileOptions { stream = stream }, speech, destination, options);
			return destination.segments;
		}

		static TimeSpan s(double seconds) => TimeSpan.FromSeconds(seconds);

		[Fact]
		public void loadModelOfMissingFileThrows()
		{
			Assert.Throws<FileNotFoundException>(() => Exports.createFactory().loadModel(tempPath(".bin")));
		}

		[Fact]
		public void listsLanguagesAndDevices()
		{
			iWhisperTranscribe wt = model();
			Assert.Contains(("de", "German"), wt.supportedLanguages());
			CaptureDevice device = Assert.Single(wt.listCaptureDevices());
			Assert.Equal("Stand-in microphone", device.displayName);
			Assert.Equal("stand-in-endpoint", device.endpoint);
		}

		[Fact]
		public void audioFileInfoGivesDurationAndTrack()
		{
			iWhisperTranscribe wt = model();
			iAudioTrack track = Assert.Single(wt.audioFileInfo(speech, out TimeSpan duration));
			Assert.Equal(s(32), duration);
			Assert.Equal(("PCM", 16000, 0, (byte)1), (track.codec, track.sampleRate, track.stream, track.channels));
			Assert.Throws<FileNotFoundException>(() => wt.audioFileInfo(tempPath(".wav"), out duration));
		}

		[Fact]
		public void segmentsAreThirtySecondWindowsOfWords()
		{
			List<Segment> segments = transcribe(new TranscribeOptions());

			Assert.Equal(2, segments.Count);
			// The first segment runs from the first burst's start at 0.5 s to the second burst's
			// end at 1.5 + 0.3 = 1.8 s, with one token per burst.
			Assert.Equal(("440Hz 1000Hz", s(0.5), s(1.8), 2, 0), (segments[0].text, segments[0].start, segments[0].end, segments[0].tokensCount, segments[0].windowIndex));
			Assert.Equal(("250Hz", s(31), s(31.5), 1, 1), (segments[1].text, segments[1].start, segments[1].end, segments[1].tokensCount, segments[1].windowIndex));
			Assert.Null(segments[0].wordTimestamps);
		}

		[Fact]
		public void wordTimestampsGiveEachWord()
		{
			List<Segment> segments = transcribe(new TranscribeOptions { wordTimestamps = true });

			var words = segments.SelectMany(seg => seg.wordTimestamps).Select(w => (w.text, w.start, w.end));
			Assert.Equal(new[] { ("440Hz", s(0.5), s(1)), ("1000Hz", s(1.5), s(1.8)), ("250Hz", s(31), s(31.5)) }, words);
			// 500ms is the first burst's length of 0.5 s, starting at 0.5 s.
			Assert.Equal("1 token: 500ms from 0.5s, prob 1", segments[0].wordTimestamps[0].metadata.ToString());
		}

		[Fact]
		public void otherStreamFails()
		{
			// audioFileInfo reports stream 0 as the file's only track, so stream 1 is rejected.
			Assert.Throws<ArgumentException>(() => transcribe(new TranscribeOptions(), 1));
		}

		sealed class ChatSink : iGameChatSink
		{
		}

		[Fact]
		public void gameChatListensOnlyToTheListedDevice()
		{
			iWhisperTranscribe wt = model();
			// A session opens both without and with transcribe options as long as the endpoint is
			// one that listCaptureDevices reported; any other endpoint throws ArgumentException.
			var chat = new GameChatOptions { gameChat = new GameChatParams { endpoint = wt.listCaptureDevices()[0].endpoint } };
			wt.gameChatSession(new ChatSink(), chat).Dispose();
			chat.transcribe = new TranscribeOptions();
			wt.gameChatSession(new ChatSink(), chat).Dispose();

			chat.gameChat.endpoint = "unknown";
			Assert.Throws<ArgumentException>(() => wt.gameChatSession(new ChatSink(), chat));
		}
	}
}
