/*
 * Runs the engine's client surface once, in a fixed order, and needs exactly four arguments. It
 * creates the native factory and loads a model, then prints the model's languages and capture
 * devices. Next it prints the tracks and duration of an audio file and transcribes that file into
 * ConsoleDestination with word timings on. It then reads the list of available models from a
 * folder and connects to a server to ask for a new user and an anonymous evaluation. Only a
 * COMException from the evaluation is caught; any other failure leaves Main as an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ServiceContract;
using Whisper;
using Whisper.ViewModels;
using WhisperClient;
using WhisperDownloader;

namespace Example
{
	/// <summary>
	/// Prints each segment with its words.
	/// </summary>
	sealed class ConsoleDestination : iTextDestination
	{
		public void addSegments(IReadOnlyList<Segment> segments)
		{
			foreach (Segment segment in segments)
			{
				Console.WriteLine($"Segment {segment.start} - {segment.end}: {segment.text}");
				foreach (WordTiming word in segment.wordTimestamps)
					Console.WriteLine($"  Word {word.start} - {word.end}: {word.text}");
			}
		}

		public void Dispose()
		{
		}
	}

	static class Program
	{
		static async Task<int> Main(string[] args)
		{
			// Any other argument count prints the usage and returns 1 before anything native is
			// created.
			if (args.Length != 4)
			{
				Console.Error.WriteLine("Usage: Example.exe <model file> <PCM WAV file> <models folder> <server host>");
				return 1;
			}

			iWhisperFactory factory = Exports.createFactory();
			iWhisperTranscribe model = factory.loadModel(args[0]);
			foreach (var (id, name) in model.supportedLanguages())
				Console.WriteLine($"Language: {id}, {name}");
			foreach (CaptureDevice device in model.listCaptureDevices())
				Console.WriteLine($"Capture device: {device.displayName} ({device.endpoint})");

			iAudioTrack[] tracks = model.audioFileInfo(args[1], out TimeSpan duration);
			foreach (iAudioTrack track in tracks)
				Console.WriteLine($"Track {track.stream}: {track.codec}, {track.sampleRate} Hz, {track.channels} channel(s)");
			Console.WriteLine($"Duration: {duration}");
			// The default InputFileOptions leaves stream at 0.
			model.transcribeFile(new InputFileOptions(), args[1], new ConsoleDestination(), new TranscribeOptions { wordTimestamps = true });

			AvailableModel[] models = AvailableModels.read(args[2]);
			// A null list is reported, then treated as empty, so the loop below prints nothing.
			if (models == null)
				Console.WriteLine("No list of models in " + args[2]);
			foreach (AvailableModel available in models ?? Array.Empty<AvailableModel>())
				Console.WriteLine($"Model: {available}, {available.bytes} bytes");

			// 5000 goes through as the connection timeout argument.
			RpcClientProxy client = await RpcClientProxy.connect(factory, args[3], 5000);
			NewUserResponse user = await client.newUser("user@example.com");
			Console.WriteLine($"New user: {user.statusMessage}");
			// A refused evaluation is printed, not rethrown, so the exit code stays 0.
			try
			{
				await client.anonEvaluation(new Token());
				Console.WriteLine("Licence granted");
			}
			catch (COMException ex)
			{
				Console.WriteLine($"Licence refused: {ex.Message}");
			}
			return 0;
		}
	}
}
