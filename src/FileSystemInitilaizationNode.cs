using UnityEngine;
using Solmevio.FileSystem;

public class FileSystemInitilaizationNode : MonoBehaviour 
{
	[SerializeField] public bool m_bEncrypted = false;
	[SerializeField] public string m_sSecret = "SECRET_PLACEHOLDER";

	/// <summary>
	/// Expects an RenrenorFileSystem in the scene; without one the lookup returns null and
	/// Initialize throws.
	/// </summary>
	public void Start()
	{
		RenrenorFileSystem mFileSystem = FindObjectOfType<RenrenorFileSystem>();

		if( m_bEncrypted )
		{
			// Encrypted storage uses GZIP compression without hashing; plain storage uses no
			// compression with MD5 hashes.
			mFileSystem.Initialize(new RenrenorFileSystemConfig(m_bEncrypted, m_sSecret, CompressionType.GZIP, HashType.NONE, "meta/"));
		}
		else
		{
			mFileSystem.Initialize(new RenrenorFileSystemConfig(false, m_sSecret, CompressionType.NONE, HashType.MD5, "meta/"));	
		}
		
	}
}
