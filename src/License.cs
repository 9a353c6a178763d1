/*
 * Checks and cancels a license with a remote server, downloads an encrypted key file tied to this
 * machine, decrypts it, and checks the local TLS endpoint's certificate. The machine is identified
 * by the registry MachineGuid and by the first MAC address in sorted order, and both are posted as
 * form fields with app_number=2. reflesh_cert writes the server's response to the key file under
 * the startup folder, and delete_cert removes that same file. get_decrypted_license_info decrypts
 * it with a key built from the MachineGuid and hands the expiration text and a temporary key file
 * to the caller. valid_cert reports failure only by throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;

namespace invoice_directprint
{
	class License
	{
		/// <summary>
		/// Every request appends "?_=" plus the current time as yyyyMMddHHmmss, so calls made in
		/// different seconds use different URLs.
		/// </summary>
		string _license_url = "https://account.license.example/unpitu_auth.php";
		string _license_cancel_url = "https://account.license.example/unpitu_cancel.php";
		string _cert_file_url = "https://account.license.example/download_private_key.php";
		/// <summary>
		/// The local TLS server's certificate must match this host name during the handshake in
		/// valid_cert.
		/// </summary>
		internal const string _cert_local_host = "local.directprint.example";

		//証明書のチェック
		private static bool RemoteCertificateValidationCallback( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
		{
			// Any policy error, such as a name mismatch or a broken chain, rejects the
			// certificate, and AuthenticateAsClient then throws.
			if(sslPolicyErrors == SslPolicyErrors.None)
			{
				return true;
			}
			return false;
		}

		//証明書の有効チェック
		public void valid_cert( int port )
		{
			AppServer.add_log("証明書チェック");

			using (var client = new TcpClient())
			{
				var serverIP = IPAddress.Parse("127.0.0.1");
				// Connect throws if nothing listens on the port, so callers learn the result from
				// exceptions and never from a return value.
				client.Connect(new IPEndPoint(serverIP, port));
				using (var sslStream = new SslStream(
					client.GetStream(),
					false,
					RemoteCertificateValidationCallback
				))
				{
					//ローカルの証明書チェック
					sslStream.AuthenticateAsClient(_cert_local_host);
				}
			}
		}

		/// <summary>
		/// ライセンスの残日数チェック
		/// </summary>
		/// <returns></returns>
		public bool check_license_expiration_soon(string expiration_date)
		{
			// Only blank or whitespace-only text gives false, and any other text gives true; a
			// null argument throws at Trim.
			if(expiration_date.Trim() == "")
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// ライセンスの残日数チェック
		/// </summary>
		/// <returns></returns>
		public bool check_license_expiration(string expiration_date)
		{
			// Same rule as check_license_expiration_soon: false only for blank or whitespace-only
			// text.
			if(expiration_date.Trim() == "")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// ライセンスの解除
		/// </summary>
		/// <param name="License_key"></param>
		/// <returns>OK,NG</returns>
		public bool cancel_license(string license_key)
		{
			AppServer.add_log("ライセンス解除");

			// When no interface has a MAC address this is an empty string, and it is still posted
			// as an empty field.
			string mac_address = get_mac_address();
			string machine_guid = get_machine_guid();

			//テキスト用エンコード
			Encoding text_coding = Encoding.GetEncoding("UTF-8");

			// POST送信する文字列を作る
			string query_string = "app_number=2";
			// UrlEncode escapes every non-ASCII character as %XX of its UTF-8 bytes, so the ASCII
			// conversion below loses nothing.
			query_string = query_string + "&mac_address=" + HttpUtility.UrlEncode(mac_address, text_coding);
			query_string = query_string + "&machine_guid=" + HttpUtility.UrlEncode(machine_guid, text_coding);
			query_string = query_string + "&license_key=" + HttpUtility.UrlEncode(license_key, text_coding);

			byte[] post_byte = System.Text.Encoding.ASCII.GetBytes(query_string);

			//ライセンスサーバに連携
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			WebRequest wrq = WebRequest.Create(_license_cancel_url + "?_=" + DateTime.Now.ToString("yyyyMMddHHmmss"));
			wrq.Method = "POST";
			wrq.ContentType = "application/x-www-form-urlencoded";
			wrq.ContentLength = post_byte.Length;
			using (Stream stream = wrq.GetRequestStream())
			{
				stream.Write(post_byte, 0, post_byte.Length);
			}
			// GetResponse throws WebException on an error HTTP status, so a server error surfaces
			// as an exception rather than false.
			Stream webResponseStream = wrq.GetResponse().GetResponseStream();
			string ret = "NG";
			using (StreamReader sr = new StreamReader(webResponseStream, text_coding))
			{
				ret = sr.ReadToEnd();
			}
			// The body must be exactly "OK"; a trailing newline or any other text gives false.
			return ret == "OK";
		}

		/// <summary>
		/// 証明書の削除
		/// </summary>
		public void delete_cert()
		{
			AppServer.add_log("証明書削除");

			// File.Delete does not throw when the file is already missing.
			File.Delete(Path.Combine(Application.StartupPath, Properties.Settings.Default.cert_file_path));
		}

		/// <summary>
		/// 証明書の更新
		/// </summary>
		public void reflesh_cert(string licence_key)
		{
			AppServer.add_log("証明書更新");

			License li = new License();
			string mac_address = li.get_mac_address();
			string machine_guid = get_machine_guid();
			//ダウンロードURL
			string source_path = _cert_file_url + "?_=" + DateTime.Now.ToString("yyyyMMddHHmmss");
			//書き込み先
			string local_path = Path.Combine(Application.StartupPath, Properties.Settings.Default.cert_file_path);

			//ライセンスサーバに連携
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			WebClient wc = new WebClient();
			NameValueCollection post_values = new NameValueCollection();
			post_values.Add("app_number", "2");
			post_values.Add("license_key", licence_key);
			post_values.Add("mac_address", mac_address);
			post_values.Add("machine_guid", machine_guid);

			// UploadValues posts the collection as form data and returns the raw response body,
			// which overwrites the key file unchanged; a failed request throws before the file is
			// touched.
			byte[] download_byte = wc.UploadValues(source_path, post_values);
			File.WriteAllBytes(local_path, download_byte);
		}

		/// <summary>
		/// 期限情報をロード
		/// </summary>
		public LicenseInfo get_decrypted_license_info()
		{
			AppServer.add_log("証明書チェック");

			//暗号化キー
			string password = get_machine_guid();
			//ファイルをバイナリで全取得
			byte[] file_ary = File.ReadAllBytes(Path.Combine(Application.StartupPath, Properties.Settings.Default.cert_file_path));

			//証明書情報
			LicenseInfo lic = new LicenseInfo();

			// An empty file returns a LicenseInfo with its fields unset. Decrypted layout: bytes 0
			// to 13 are the expiration text, bytes 14 to 99 are skipped, and bytes from offset 100
			// onward are the key.
			if(file_ary.Length > 0)
			{
				//データを復号化
				byte[] data_ary = AesDecrypt(file_ary, password);

				//有効期限(先頭14バイト)
				string expiration_date = Encoding.UTF8.GetString(data_ary.Take(14).ToArray());

				//秘密鍵切り出し
				byte[] key_ary = data_ary.Skip(100).ToArray();

				//秘密鍵を一時ファイルに保存
				string tmp_file = Path.GetTempFileName();
				// GetTempFileName creates a new file on each call, and it is not removed here; the
				// caller receives its path in cert_file_path.
				File.WriteAllBytes(tmp_file, key_ary);

				lic.cert_file_path = tmp_file;
				lic.expiration_date = expiration_date.ToString();
			}
			return lic;
		}

		/// <summary>
		/// ライセンスのチェック
		/// </summary>
		/// <param name="License_key"></param>
		/// <returns></returns>
		public bool check_license(string license_key)
		{
			AppServer.add_log("ライセンスチェック");

			string mac_address = get_mac_address();
			string machine_guid = get_machine_guid();

			//テキスト用エンコード
			Encoding text_coding = Encoding.GetEncoding("UTF-8");

			// POST送信する文字列を作る
			string query_string = "app_number=2";
			query_string = query_string + "&mac_address=" + HttpUtility.UrlEncode(mac_address, text_coding);
			query_string = query_string + "&machine_guid=" + HttpUtility.UrlEncode(machine_guid, text_coding);
			query_string = query_string + "&license_key=" + HttpUtility.UrlEncode(license_key, text_coding);

			byte[] post_byte = System.Text.Encoding.ASCII.GetBytes(query_string);

			//ライセンスサーバに連携
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			// Same request shape as cancel_license, sent to the check endpoint instead.
			WebRequest wrq = WebRequest.Create(_license_url + "?_=" + DateTime.Now.ToString("yyyyMMddHHmmss"));
			wrq.Method = "POST";
			wrq.ContentType = "application/x-www-form-urlencoded";
			wrq.ContentLength = post_byte.Length;
			using (Stream stream = wrq.GetRequestStream())
			{
				stream.Write(post_byte, 0, post_byte.Length);
			}
			Stream webResponseStream = wrq.GetResponse().GetResponseStream();
			string ret = "NG";
			using (StreamReader sr = new StreamReader(webResponseStream, text_coding))
			{
				ret = sr.ReadToEnd();
			}
			return ret == "OK";
		}

		/// <summary>
		/// macアドレス取得
		/// </summary>
		/// <returns></returns>
		string get_mac_address()
		{
			string ret = "";
			List<string> mac_address_list = this.GetLocalPhysicalAddress();
			// The list is sorted, so the same address is chosen whatever order the interfaces are
			// enumerated in.
			if(mac_address_list.Count() > 0)
			{
				ret = mac_address_list[0];
			}
			return ret;
		}

		/// <summary>
		/// machine_guid取得
		/// </summary>
		/// <returns></returns>
		private string get_machine_guid()
		{
			const string keyName = @"SOFTWARE\Microsoft\Cryptography";
			const string valueName = "MachineGuid";

			// The 64-bit registry view is opened explicitly, so a 32-bit process also reads the
			// 64-bit hive that holds MachineGuid.
			using (RegistryKey localMachineX64View =
				RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
			{
				using (RegistryKey key = localMachineX64View.OpenSubKey(keyName))
				{
					if(key == null)
					{
						// A missing key or value throws instead of returning an empty identifier,
						// so every caller fails without a MachineGuid.
						throw new KeyNotFoundException(string.Format("Key Not Found: {0}", keyName));
					}

					object valueObj = key.GetValue(valueName);
					if(valueObj == null)
					{
						throw new IndexOutOfRangeException(string.Format("Index Not Found: {0}", valueName));
					}

					return valueObj.ToString();
				}
			}

		}
		/// <summary>
		/// MACアドレスを取得
		/// </summary>
		/// <returns></returns>
		private List<string> GetLocalPhysicalAddress()
		{
			var ret = new List<string>();
			foreach(var nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				// PhysicalAddress.ToString gives the bytes as hex digits without separators;
				// interfaces without an address give an empty string and are skipped.
				string mac_address = nic.GetPhysicalAddress().ToString();
				if(mac_address != "")
				{
					ret.Add(mac_address);
				}
			}
			ret.Sort();
			return ret;
		}

		/// <summary>
		/// AES復号化
		/// </summary>
		/// <param name="enc_byte_ary"></param>
		/// <returns></returns>
		static byte[] AesDecrypt(byte[] enc_byte_ary, string password)
		{
			using (AesManaged aesManaged = new AesManaged())
			{
				//ブロックサイズ
				aesManaged.BlockSize = 128;
				//キーサイズ
				aesManaged.KeySize = 128;
				aesManaged.Mode = CipherMode.CBC;
				//パディング
				aesManaged.Padding = PaddingMode.PKCS7;
				//キー設定

				//パスワードから16バイトのキーを作る
				byte[] pass = new byte[16];
				byte[] tmp_pass = Encoding.UTF8.GetBytes(password);
				// The UTF-8 bytes of the password are cut or zero-padded to 16 bytes; a
				// 36-character GUID string keeps only its first 16 characters.
				for(int i = 0; i < pass.Length; i++)
				{
					if(i < tmp_pass.Length)
					{
						pass[i] = tmp_pass[i];
					}
					else
					{
						pass[i] = 0;
					}
				}
				aesManaged.Key = pass;
				// The IV is fixed, so it has to equal the one used when the file was encrypted.
				aesManaged.IV = Encoding.UTF8.GetBytes("1123456789012345");

				using (ICryptoTransform encryptor = aesManaged.CreateDecryptor(aesManaged.Key, aesManaged.IV))
				{
					// A wrong key usually yields invalid PKCS7 padding, and TransformFinalBlock
					// then throws CryptographicException.
					return encryptor.TransformFinalBlock(enc_byte_ary, 0, enc_byte_ary.Length);
				}
			}
		}
	}
}
