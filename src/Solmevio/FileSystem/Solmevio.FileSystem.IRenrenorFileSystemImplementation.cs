/*
 * Platform file backend: it has an Initialize step, loads files as text or bytes, and saves either
 * form, reporting the result as a bool.
 */
namespace Solmevio.FileSystem
{
    /// <summary>
    /// Platform file access driven by an RenrenorFileConfig.
    /// </summary>
    public interface IRenrenorFileSystemImplementation
    {
        void Initialize();

        string LoadFileStringContent(RenrenorFileConfig pFileConfig);

        byte[] LoadFileByteContent(RenrenorFileConfig pFileConfig);

        bool SaveFile(RenrenorFileConfig pFileConfig, string sContent);

        bool SaveFile(RenrenorFileConfig pFileConfig, byte[] vContent);
    }
}
