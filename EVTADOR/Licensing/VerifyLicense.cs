using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace EVTADOR.Licensing
{
	/// <summary>
	/// Checks a licence file: &lt;License&gt;&lt;SerialNumber/&gt;&lt;Signature/&gt;&lt;/License&gt;, where
	/// Signature is the base64 RSA (PKCS#1, SHA-256) signature of the UTF-8 serial number text.
	/// </summary>
	public static class VerifyLicense
	{
		/// <summary>
		/// True only when the file at <paramref name="path"/> exists, names <paramref name="serial"/>
		/// and is signed by the key whose public half is <paramref name="publicXmlKey"/>;
		/// <paramref name="status"/> says why not.
		/// </summary>
		public static bool Verify(string path, string serial, out string status, string publicXmlKey)
		{
			if (!File.Exists(path))
			{
				status = "License file not found";
				return false;
			}

			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(path);
				XmlNode serialNode = document.SelectSingleNode("/License/SerialNumber");
				XmlNode signatureNode = document.SelectSingleNode("/License/Signature");
				if (serialNode == null || signatureNode == null)
				{
					status = "License file is not valid";
					return false;
				}

				if (serialNode.InnerText != serial)
				{
					status = "License is for another computer";
					return false;
				}

				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					rsa.FromXmlString(publicXmlKey);
					if (!rsa.VerifyData(Encoding.UTF8.GetBytes(serial), "SHA256", Convert.FromBase64String(signatureNode.InnerText)))
					{
						status = "License signature is not valid";
						return false;
					}
				}

				status = "License is valid";
				return true;
			}
			catch (Exception ex)
			{
				status = "License file could not be read: " + ex.Message;
				return false;
			}
		}
	}
}
