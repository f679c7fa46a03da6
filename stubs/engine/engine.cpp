// Stand-in for the native engine Whisper.amd64.dll, so that the library's jobs run end to end.
// It does no speech recognition and no networking. It implements the engine's COM-style
// interfaces in the vtable order of src/Whisper and src/WhisperClient:
// - transcription reads 16-bit PCM WAV files: each run of 10 ms frames louder than a threshold is
//   a word, whose text is the tone's pitch from zero crossings ("440Hz"); each 30-second window
//   with sound gives one segment;
// - the account server answers at once and grants no licence: anonEvaluation is always refused.
#include <algorithm>
#include <atomic>
#include <cmath>
#include <cstdint>
#include <cstddef>
#include <cstdio>
#include <cstring>
#include <string>
#include <vector>

using HRESULT = int32_t;
constexpr HRESULT S_OK = 0;
constexpr HRESULT E_NOINTERFACE = (HRESULT)0x80004002;
constexpr HRESULT E_ACCESSDENIED = (HRESULT)0x80070005;
constexpr HRESULT E_INVALIDARG = (HRESULT)0x80070057;
constexpr HRESULT E_FILENOTFOUND = (HRESULT)0x80070002;	// HRESULT_FROM_WIN32( ERROR_FILE_NOT_FOUND )
#define CHECK( hr ) { const HRESULT hrChecked = ( hr ); if( hrChecked < 0 ) return hrChecked; }

struct GUID { uint32_t a; uint16_t b, c; uint8_t d[ 8 ]; };

struct IUnknown
{
	virtual HRESULT QueryInterface( const GUID& iid, void** ppv ) = 0;
	virtual uint32_t AddRef() = 0;
	virtual uint32_t Release() = 0;
};

// Reference-counted implementation of interface I; the managed side never queries interfaces.
template<class I>
struct Object : I
{
	std::atomic<uint32_t> refCount{ 1 };
	HRESULT QueryInterface( const GUID& iid, void** ppv ) override { *ppv = nullptr; return E_NOINTERFACE; }
	uint32_t AddRef() override { return ++refCount; }
	uint32_t Release() override
	{
		const uint32_t rc = --refCount;
		if( 0 == rc )
			delete this;
		return rc;
	}
	virtual ~Object() { }
};

// ==== Account and licence server: src/WhisperClient ====
struct Token { uint64_t e[ 4 ]; };
struct NewUserRequest { const char16_t* mail; };
struct VerifyMailRequest { const char16_t* mail; Token token; };
struct PasswordResetRequest { const char16_t* mail; Token token; const char16_t* password; };
struct NewUserResponse { uint8_t success; const char16_t* statusMessage; };
struct VerifyMailResponse { Token token; };
struct PasswordResetResponse { Token token; };

struct iRpcClient : IUnknown
{
	virtual HRESULT cancelRequest() = 0;
	virtual HRESULT anonEvaluation( const Token& machine ) = 0;
	virtual HRESULT newUser( const NewUserRequest& req ) = 0;
	virtual HRESULT passwordReset( const PasswordResetRequest& req ) = 0;
	virtual HRESULT verifyMail( const VerifyMailRequest& req ) = 0;
};

struct iRpcClientEvents : IUnknown
{
	virtual HRESULT connected( iRpcClient* client ) = 0;
	virtual HRESULT requestFailed( HRESULT hr, const char16_t* message ) = 0;
	virtual HRESULT connectionFailed( HRESULT hr, const char16_t* message ) = 0;
	virtual HRESULT anonEvaluation( IUnknown* license ) = 0;
	virtual HRESULT newUser( const NewUserResponse& resp ) = 0;
	virtual HRESULT passwordReset( const PasswordResetResponse& resp ) = 0;
	virtual HRESULT verifyMail( const VerifyMailResponse& resp ) = 0;
};

// Each request is answered before it returns, through the events object.
class Client : public Object<iRpcClient>
{
	iRpcClientEvents* const events;

	HRESULT cancelRequest() override { return S_OK; }

	HRESULT anonEvaluation( const Token& machine ) override
	{
		events->requestFailed( E_ACCESSDENIED, u"The licence server stand-in grants no licence" );
		return S_OK;
	}

	HRESULT newUser( const NewUserRequest& req ) override
	{
		if( nullptr == req.mail || 0 == *req.mail )
		{
			events->requestFailed( E_INVALIDARG, u"The mail address is empty" );
			return S_OK;
		}
		const std::u16string message = u"Account created for " + std::u16string{ req.mail };
		events->newUser( NewUserResponse{ 1, message.c_str() } );
		return S_OK;
	}

	HRESULT passwordReset( const PasswordResetRequest& req ) override
	{
		events->passwordReset( PasswordResetResponse{ req.token } );
		return S_OK;
	}

	HRESULT verifyMail( const VerifyMailRequest& req ) override
	{
		events->verifyMail( VerifyMailResponse{ req.token } );
		return S_OK;
	}

public:
	// Takes over the reference to the events object.
	Client( iRpcClientEvents* e ) : events( e ) { }
	~Client() override { events->Release(); }
};

// ==== Transcription: src/Whisper ====
using pfnSupportedLanguage = HRESULT( * )( const char16_t* id, const char16_t* name, void* pv );
struct AudioTrackInterop { const char16_t *name, *language, *codec; int sampleRate, stream; uint8_t channels; };
using pfnAudioTracks = HRESULT( * )( const AudioTrackInterop* tracks, int tracksCount, void* pv );
struct CaptureDevice { const char16_t *displayName, *endpoint; };
struct InputFileOptions { int stream; };
struct GameChatParams { const char16_t* endpoint; };

struct SegmentMetadata
{
	const char16_t* text;
	int64_t start, end;	// TimeSpan ticks
	float temperature, avgLogprob, compressionRatio, noSpeechProb;
	int tokensCount, windowIndex;
	int timestampLength;
	const uint8_t* timestampPointer;
};

struct WordMetadataPacked
{
	uint16_t startText, durationText, startTokens, durationTokens, probText, probTokens;
	uint8_t status, voiceText, voiceTokens, countTokens;
};

struct iCaptureDeviceSink : IUnknown
{
	virtual HRESULT resize( int count ) = 0;
	virtual HRESULT setItem( int idx, const CaptureDevice& dev ) = 0;
};
struct iSegmentsSink : IUnknown
{
	virtual HRESULT newSegments( const SegmentMetadata* segments, int count ) = 0;
};
struct iGameChatSink : IUnknown { };
struct iGameChatSession : IUnknown { };

struct iWhisperTranscribe : IUnknown
{
	virtual HRESULT supportedLanguages( pfnSupportedLanguage pfn, void* pv ) = 0;
	virtual HRESULT listCaptureDevices( iCaptureDeviceSink* sink ) = 0;
	virtual HRESULT transcribeFile( const InputFileOptions& fileOptions, const char16_t* path, iSegmentsSink* sink, const uint8_t* options ) = 0;
	virtual HRESULT gameChatSession( iGameChatSink* sink, const GameChatParams& gameChat, const uint8_t* options, iGameChatSession** session ) = 0;
	virtual HRESULT audioFileInfo( const char16_t* path, int64_t* duration, pfnAudioTracks pfn, void* pv ) = 0;
};

static const char16_t* const deviceName = u"Stand-in microphone";
static const char16_t* const deviceEndpoint = u"stand-in-endpoint";
constexpr uint32_t wordTimestampsBit = 0x80;	// eOptionsField.WordTimestamps
constexpr float loudness = 0.02f;	// RMS of a loud frame, full scale being 1
constexpr int framesPerWindow = 3000;	// 30 seconds of 10 ms frames
constexpr int64_t ticksPerFrame = 100000;

static std::string utf8( const char16_t* s )
{
	std::string res;
	for( ; *s; s++ )
	{
		uint32_t c = *s;
		if( c >= 0xD800 && c < 0xDC00 && s[ 1 ] >= 0xDC00 && s[ 1 ] < 0xE000 )
			c = 0x10000 + ( ( c - 0xD800 ) << 10 ) + ( *++s - 0xDC00 );
		if( c < 0x80 )
			res += (char)c;
		else if( c < 0x800 )
			res += { (char)( 0xC0 | c >> 6 ), (char)( 0x80 | ( c & 0x3F ) ) };
		else if( c < 0x10000 )
			res += { (char)( 0xE0 | c >> 12 ), (char)( 0x80 | ( c >> 6 & 0x3F ) ), (char)( 0x80 | ( c & 0x3F ) ) };
		else
			res += { (char)( 0xF0 | c >> 18 ), (char)( 0x80 | ( c >> 12 & 0x3F ) ), (char)( 0x80 | ( c >> 6 & 0x3F ) ), (char)( 0x80 | ( c & 0x3F ) ) };
	}
	return res;
}

static bool readFile( const char16_t* path, std::vector<uint8_t>& data )
{
	FILE* f = fopen( utf8( path ).c_str(), "rb" );
	if( nullptr == f )
		return false;
	uint8_t buffer[ 0x10000 ];
	size_t cb;
	while( ( cb = fread( buffer, 1, sizeof( buffer ), f ) ) > 0 )
		data.insert( data.end(), buffer, buffer + cb );
	fclose( f );
	return true;
}

struct Wav
{
	int sampleRate = 0, channels = 0;
	std::vector<float> samples;	// channels averaged
	int64_t duration() const { return (int64_t)samples.size() * 10000000 / sampleRate; }
};

// 16-bit PCM WAV only
static HRESULT readWav( const char16_t* path, Wav& wav )
{
	std::vector<uint8_t> data;
	if( !readFile( path, data ) )
		return E_FILENOTFOUND;
	auto u16 = [ & ]( size_t off ) { return (uint32_t)data[ off ] | (uint32_t)data[ off + 1 ] << 8; };
	auto u32 = [ & ]( size_t off ) { return u16( off ) | u16( off + 2 ) << 16; };
	if( data.size() < 12 || 0 != memcmp( data.data(), "RIFF", 4 ) || 0 != memcmp( &data[ 8 ], "WAVE", 4 ) )
		return E_INVALIDARG;
	for( size_t off = 12; off + 8 <= data.size(); )
	{
		const size_t size = std::min( (size_t)u32( off + 4 ), data.size() - off - 8 );
		const size_t body = off + 8;
		if( 0 == memcmp( &data[ off ], "fmt ", 4 ) && size >= 16 )
		{
			if( 1 != u16( body ) || 16 != u16( body + 14 ) )
				return E_INVALIDARG;
			wav.channels = (int)u16( body + 2 );
			wav.sampleRate = (int)u32( body + 4 );
		}
		else if( 0 == memcmp( &data[ off ], "data", 4 ) && wav.channels > 0 && wav.sampleRate > 0 )
		{
			const size_t frames = size / ( 2 * wav.channels );
			wav.samples.resize( frames );
			for( size_t i = 0; i < frames; i++ )
			{
				float sum = 0;
				for( int c = 0; c < wav.channels; c++ )
					sum += (int16_t)u16( body + 2 * ( i * wav.channels + c ) ) / 32768.0f;
				wav.samples[ i ] = sum / wav.channels;
			}
			return S_OK;
		}
		off = body + size + ( size & 1 );
	}
	return E_INVALIDARG;
}

struct Word
{
	int start, end;	// 10 ms frames, end exclusive
	std::string text;
};

// Pitch of samples [ begin, end ), from the distance between the first and the last zero crossing
static std::string pitch( const float* begin, const float* end, int sampleRate )
{
	std::ptrdiff_t first = -1, last = -1, crossings = 0;
	for( const float* p = begin + 1; p < end; p++ )
	{
		if( ( p[ -1 ] < 0 ) == ( p[ 0 ] < 0 ) )
			continue;
		if( first < 0 )
			first = p - begin;
		last = p - begin;
		crossings++;
	}
	double hz = 0;
	if( crossings > 1 )
		hz = ( crossings - 1 ) * 0.5 * sampleRate / ( last - first );
	return std::to_string( 10 * std::lround( hz / 10 ) ) + "Hz";
}

static std::vector<Word> findWords( const Wav& wav )
{
	std::vector<Word> words;
	const int frameLength = wav.sampleRate / 100;
	const int frames = (int)( wav.samples.size() / frameLength );
	const float* samples = wav.samples.data();
	int start = -1;
	for( int i = 0; i <= frames; i++ )
	{
		bool loud = false;
		if( i < frames )
		{
			double sum = 0;
			for( int j = 0; j < frameLength; j++ )
				sum += samples[ i * frameLength + j ] * samples[ i * frameLength + j ];
			loud = std::sqrt( sum / frameLength ) > loudness;
		}
		if( loud && start < 0 )
			start = i;
		else if( !loud && start >= 0 )
		{
			words.push_back( Word{ start, i, pitch( samples + start * frameLength, samples + i * frameLength, wav.sampleRate ) } );
			start = -1;
		}
	}
	return words;
}

// The blob that DeserialisedTimestamps reads: seek, text length, offsets length and a spare int,
// then UTF-8 text, int offsets of the words plus the end, and a WordMetadataPacked per word.
static std::vector<uint8_t> timestampsBlob( const Word* words, size_t count, int seek )
{
	std::string text;
	std::vector<int> offsets{ 0 };
	std::vector<WordMetadataPacked> meta;
	for( size_t i = 0; i < count; i++ )
	{
		text += words[ i ].text;
		offsets.push_back( (int)text.size() );
		const uint16_t start = (uint16_t)( words[ i ].start - seek ), duration = (uint16_t)( words[ i ].end - words[ i ].start );
		meta.push_back( WordMetadataPacked{ start, duration, start, duration, 0xFFFF, 0xFFFF, 0, 0, 0, 1 } );
	}
	const int header[ 4 ] = { seek, (int)text.size(), (int)( offsets.size() * 4 ), 0 };
	std::vector<uint8_t> blob( (const uint8_t*)header, (const uint8_t*)( header + 4 ) );
	blob.insert( blob.end(), text.begin(), text.end() );
	blob.insert( blob.end(), (const uint8_t*)offsets.data(), (const uint8_t*)( offsets.data() + offsets.size() ) );
	blob.insert( blob.end(), (const uint8_t*)meta.data(), (const uint8_t*)( meta.data() + meta.size() ) );
	return blob;
}

// Holds the sink until the session is released.
class GameChatSession : public Object<iGameChatSession>
{
	iGameChatSink* const sink;
public:
	GameChatSession( iGameChatSink* s ) : sink( s ) { sink->AddRef(); }
	~GameChatSession() override { sink->Release(); }
};

class Model : public Object<iWhisperTranscribe>
{
	HRESULT supportedLanguages( pfnSupportedLanguage pfn, void* pv ) override
	{
		static const char16_t* const languages[][ 2 ] = { { u"en", u"English" }, { u"de", u"German" }, { u"fr", u"French" }, { u"es", u"Spanish" } };
		for( const auto& lang : languages )
			CHECK( pfn( lang[ 0 ], lang[ 1 ], pv ) );
		return S_OK;
	}

	HRESULT listCaptureDevices( iCaptureDeviceSink* sink ) override
	{
		CHECK( sink->resize( 1 ) );
		return sink->setItem( 0, CaptureDevice{ deviceName, deviceEndpoint } );
	}

	HRESULT transcribeFile( const InputFileOptions& fileOptions, const char16_t* path, iSegmentsSink* sink, const uint8_t* options ) override
	{
		if( 0 != fileOptions.stream )
			return E_INVALIDARG;
		Wav wav;
		CHECK( readWav( path, wav ) );
		// The options blob: total length, then the mask of the fields set
		const bool wantWords = nullptr != options && 0 != ( *(const uint32_t*)( options + 4 ) & wordTimestampsBit );

		const std::vector<Word> words = findWords( wav );
		for( size_t first = 0; first < words.size(); )
		{
			const int window = words[ first ].start / framesPerWindow;
			size_t last = first;
			std::u16string text;
			for( ; last < words.size() && words[ last ].start / framesPerWindow == window; last++ )
			{
				if( last > first )
					text += u' ';
				text.append( words[ last ].text.begin(), words[ last ].text.end() );
			}
			std::vector<uint8_t> blob;
			if( wantWords )
				blob = timestampsBlob( &words[ first ], last - first, window * framesPerWindow );

			SegmentMetadata seg{};
			seg.text = text.c_str();
			seg.start = words[ first ].start * ticksPerFrame;
			seg.end = words[ last - 1 ].end * ticksPerFrame;
			seg.tokensCount = (int)( last - first );
			seg.windowIndex = window;
			seg.timestampLength = (int)blob.size();
			seg.timestampPointer = blob.data();
			CHECK( sink->newSegments( &seg, 1 ) );
			first = last;
		}
		return S_OK;
	}

	HRESULT gameChatSession( iGameChatSink* sink, const GameChatParams& gameChat, const uint8_t* options, iGameChatSession** session ) override
	{
		if( nullptr == gameChat.endpoint || std::u16string{ gameChat.endpoint } != deviceEndpoint )
			return E_INVALIDARG;
		*session = new GameChatSession( sink );
		return S_OK;
	}

	HRESULT audioFileInfo( const char16_t* path, int64_t* duration, pfnAudioTracks pfn, void* pv ) override
	{
		Wav wav;
		CHECK( readWav( path, wav ) );
		*duration = wav.duration();
		const AudioTrackInterop track{ nullptr, nullptr, u"PCM", wav.sampleRate, 0, (uint8_t)wav.channels };
		return pfn( &track, 1, pv );
	}
};

// ==== The factory ====
struct iWhisperFactory : IUnknown
{
	virtual HRESULT connectToServer( const char16_t* host, iRpcClientEvents* events, int timeout ) = 0;
	virtual HRESULT loadModel( const char16_t* path, iWhisperTranscribe** result ) = 0;
};

class Factory : public Object<iWhisperFactory>
{
	// Takes over the reference to events; an empty host fails, any other connects at once.
	HRESULT connectToServer( const char16_t* host, iRpcClientEvents* events, int timeout ) override
	{
		if( nullptr == host || 0 == *host )
		{
			events->connectionFailed( E_INVALIDARG, u"No server host" );
			events->Release();
			return S_OK;
		}
		Client* client = new Client( events );
		events->connected( client );
		client->Release();
		return S_OK;
	}

	// The file must exist; its content is not read.
	HRESULT loadModel( const char16_t* path, iWhisperTranscribe** result ) override
	{
		FILE* f = fopen( utf8( path ).c_str(), "rb" );
		if( nullptr == f )
			return E_FILENOTFOUND;
		fclose( f );
		*result = new Model();
		return S_OK;
	}
};

extern "C" HRESULT createFactory( iWhisperFactory** result )
{
	*result = new Factory();
	return S_OK;
}
