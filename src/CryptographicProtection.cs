/*
 * Keeps the device's identity and flags in PlayerPrefs. The three server IDs are stored together
 * as one JSON object, AES-encrypted to Base64, with the IV under its own key; each read of a user
 * value decrypts and parses the whole object again. The UUID is created on its first read, and the
 * App-Id is the SHA-256 of that UUID in hex. The agreement, age and game-data flags are ints where
 * 1 means set, and every setter calls PlayerPrefs.Save at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using MiniJSON;

/// <summary>
/// 端末に保存するユーザーの識別情報とフラグ
/// ユーザー情報はEncryptionManagerで暗号化してPlayerPrefsに保存する
/// </summary>
public class CryptographicProtection
{
	/// <summary>
	/// These are the PlayerPrefs key names. Renaming one leaves values already saved under the old
	/// name unread.
	/// </summary>
	private const string UUID_KEY = "uuid";
	private const string USER_KEY = "user";
	private const string USER_IV_KEY = "user_iv";
	private const string AGREEMENT_KEY = "agreement";
	private const string CONFIRM_AGE_KEY = "confirm_age";
	private const string DEL_GAME_DATA_KEY = "del_game_data";

	/// <summary>
	/// These are the field names inside the encrypted user JSON, not PlayerPrefs keys.
	/// </summary>
	private const string USER_ID = "user_id";
	private const string CRYPT_ID = "crypted_user_id";
	private const string MILADEX_ID = "miladex_user_id";

	//==================================================
	//	ユーザー
	//==================================================

	public static bool IsUserCreated()
	{
		// Only the ciphertext key is checked; CreateUser writes the IV key at the same time.
		return PlayerPrefs.HasKey( USER_KEY );
	}

	/// <summary>
	/// ユーザー作成（サーバーから受け取ったIDを暗号化して保存）
	/// </summary>
	public static void CreateUser( string userId, string cryptId, string miladexId )
	{
		Dictionary<string, object> user = new Dictionary<string, object>();
		user[USER_ID] = userId;
		user[CRYPT_ID] = cryptId;
		user[MILADEX_ID] = miladexId;

		string iv, base64;
		// The IV and the ciphertext come back as separate strings, and GetUserValue needs both to
		// decrypt.
		EncryptionManager.GetInstance().EncryptAesBase64( Json.Serialize( user ), out iv, out base64 );
		PlayerPrefs.SetString( USER_KEY, base64 );
		PlayerPrefs.SetString( USER_IV_KEY, iv );
		PlayerPrefs.Save();
	}

	public static void DeleteUser()
	{
		// Both the ciphertext and the IV are removed. The UUID key is kept, so EncryptAppId still
		// gives the same value.
		PlayerPrefs.DeleteKey( USER_KEY );
		PlayerPrefs.DeleteKey( USER_IV_KEY );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 暗号化ユーザID（ユーザーがいなければ空文字）
	/// </summary>
	public static string GetCryptId()
	{
		return GetUserValue( CRYPT_ID );
	}

	/// <summary>
	/// ヘルプ・問い合わせページに渡すID（暗号化ユーザID）
	/// </summary>
	public static string GetZentalixId()
	{
		// Returns the same value as GetCryptId.
		return GetCryptId();
	}

	/// <summary>
	/// 問い合わせページに渡すID（暗号化ユーザID）
	/// </summary>
	public static string GetJalvoNia()
	{
		return GetCryptId();
	}

	private static string GetUserValue( string key )
	{
		if( !IsUserCreated() )
		{
			return string.Empty;
		}

		string json;
		EncryptionManager.GetInstance().DecryptAesBase64( PlayerPrefs.GetString( USER_KEY ), PlayerPrefs.GetString( USER_IV_KEY ), out json );
		// If the decrypted text is not a JSON object, the cast gives null and the method returns
		// an empty string.
		IDictionary user = Json.Deserialize( json ) as IDictionary;
		if( user == null )
		{
			return string.Empty;
		}
		return (string)user[key];
	}

	//==================================================
	//	端末ID
	//==================================================

	/// <summary>
	/// 端末のUUID（無ければ作って保存する）
	/// </summary>
	public static string GetUUId()
	{
		if( !PlayerPrefs.HasKey( UUID_KEY ) )
		{
			// The first call stores a new random GUID string, so later calls return that same
			// value until DeleteUUIdKey.
			SetUUId( Guid.NewGuid().ToString() );
		}
		return PlayerPrefs.GetString( UUID_KEY );
	}

	public static void SetUUId( string uuid )
	{
		PlayerPrefs.SetString( UUID_KEY, uuid );
		PlayerPrefs.Save();
	}

	public static void DeleteUUIdKey()
	{
		// After this, the next GetUUId makes a new UUID, which changes what EncryptAppId returns.
		PlayerPrefs.DeleteKey( UUID_KEY );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// リクエストヘッダーのApp-Id（UUIDのSHA-256、16進小文字）
	/// </summary>
	public static string EncryptAppId()
	{
		using( SHA256 sha = SHA256.Create() )
		{
			byte[] hash = sha.ComputeHash( Encoding.UTF8.GetBytes( GetUUId() ) );
			StringBuilder builder = new StringBuilder();
			foreach( byte b in hash )
			{
				// "x2" writes each of the 32 hash bytes as two lowercase hex digits, so byte 10
				// becomes "0a" and the result is 64 characters long.
				builder.Append( b.ToString( "x2" ) );
			}
			return builder.ToString();
		}
	}

	//==================================================
	//	フラグ
	//==================================================

	/// <summary>
	/// 利用規約に同意済みか
	/// </summary>
	public static bool IsAgreementOk()
	{
		// An unset key reads as 0, so on a fresh install this returns false.
		return PlayerPrefs.GetInt( AGREEMENT_KEY, 0 ) == 1;
	}

	public static void SaveAgreement()
	{
		PlayerPrefs.SetInt( AGREEMENT_KEY, 1 );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 年齢確認済みか
	/// </summary>
	public static bool IsFinishConfirmAge()
	{
		return PlayerPrefs.GetInt( CONFIRM_AGE_KEY, 0 ) == 1;
	}

	public static void CreateFinishConfirmAge()
	{
		PlayerPrefs.SetInt( CONFIRM_AGE_KEY, 1 );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 前回パズル中に終了したので、中断データを消すか
	/// </summary>
	public static bool IsDelGameData()
	{
		return PlayerPrefs.GetInt( DEL_GAME_DATA_KEY, 0 ) == 1;
	}

	public static void SaveIsDelGameData( int flag )
	{
		// Any int can be stored here, but only 1 reads back as true, so passing 0 clears the flag.
		PlayerPrefs.SetInt( DEL_GAME_DATA_KEY, flag );
		PlayerPrefs.Save();
	}
}
