/*
 * Callback contract that signals, without arguments, that models are available.
 */
namespace WhisperDownloader
{
    public interface iModelsAvailable
    {
        void modelsAvailable();
    }
}
