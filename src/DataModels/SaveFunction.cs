/*
 * Reads, writes and deletes save files in a per-platform base directory:
 * Application.persistentDataPath on iPhone and Android, and the current working directory on every
 * other platform. Three kinds of file share that directory: plain JSON play data named by a
 * caller-supplied string, encrypted JSON in numbered slots through CryptedFunction, and raw text
 * under a given filename. File-system errors of the caught kinds are logged through Debug.Log and
 * turned into false, null or a plain return instead of being thrown, so callers must check the
 * result. Every member is static, so nothing depends on a MonoBehaviour instance.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using GALTETOR.Play;

namespace GALTETOR.DataModels
{
    public class SaveFunction : MonoBehaviour
    {	
        #region playeableVersion

        /// <summary>
        /// プレイアブル専用 セーブ
        /// </summary>
        public static bool SavePlayData(string createDate, PlayingData data)
		{   
            // createDate is appended as it is, so "ABC" gives ".../playdataABC"; the string must
            // already be a valid file-name fragment.
            string path = ReturnPathPlaydata(createDate);

            // Serializes the PlayingDataJson snapshot rather than the MonoBehaviour itself, and
            // the text is written unencrypted, unlike slot saves.
            string serialize = JsonFx.Json.JsonWriter.Serialize(data.DataToJson());

            try
            {
                // WriteAllText replaces any existing file of the same name; on a caught error the
                // method logs it and returns false.
                File.WriteAllText(path, serialize, Encoding.UTF8);
            }
            catch (IOException e)
            {
                Debug.Log("IO Exception " + e);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Log("write error " + e);
                return false;
            }
            
			return true;
        }

        /// <summary>
        /// プレイアブル専用 ロード
        /// </summary>
        public static PlayingDataJson LoadPlayData(string createDate)
        {
            string path = ReturnPathPlaydata(createDate);

            string text = null;
            // Each of the three caught exceptions yields null, the same value as a missing save,
            // so a caller cannot tell the causes apart.
            try
            {
                text = File.ReadAllText(path, Encoding.UTF8);
            }
            catch (FileNotFoundException e)
            {
                Debug.Log("read error " + e);
                return null;
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Log("read error " + e);
                return null;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException e)
            {
                Debug.Log("read error " + e);
                return null;
            }

            // Plain JSON is parsed directly, matching SavePlayData, which writes it without
            // encryption.
            return JsonFx.Json.JsonReader.Deserialize<PlayingDataJson>(text);
        }

        /// <summary>
        /// プレイアブル専用 パスを返す
        /// </summary>
        static string ReturnPathPlaydata(string createDate)
        {
            string path = null;
            // iPhone and Android resolve to the same directory; every other platform, including
            // the editor, falls back to the working directory.
            switch (Application.platform)
            {
                //iPhone版
                case RuntimePlatform.IPhonePlayer:
                    path = string.Format(Application.persistentDataPath +"/playdata{0}", createDate);
                    break;

                //Android版
                case RuntimePlatform.Android:
                    path = string.Format(Application.persistentDataPath + "/playdata{0}", createDate);
                    break;

                default:
                    path = string.Format(Directory.GetCurrentDirectory() + "/playdata{0}", createDate);
                    break;
            }
            return path;
        }

        #endregion

        #region writeVersion
        
		/// <summary>
		/// Encrypted slot save; a null slot writes to the bare directory path, which is a
		/// directory, so the write fails and is only logged.
		/// </summary>
		public static void Write<T>(T data, int? slot) where T : class
		{   
            string path = null;
            // With a slot, the file is ".../savedata{slot}", so slot 2 gives ".../savedata2".
            if (slot != null)
            {
                path = ReturnPath((int)slot);
            }
            else
            {
                path = ReturnPath();
            }

			string json = JsonFx.Json.JsonWriter.Serialize(data);

            // The data is serialized and then encrypted. Read<T> undoes these steps in reverse
            // order, decrypting before deserializing, so the two methods must stay in step.
            json = CryptedFunction.EncryptString(json);	//暗号化を行う

			// Errors are only logged; the method returns nothing, so the caller never learns
			// whether the save was written.
			try
			{
				File.WriteAllText(path, json, Encoding.UTF8);
			}
			catch (IOException e)
			{
				Debug.Log("IO Exception " + e);
			}
			catch (UnauthorizedAccessException e)
			{
				Debug.Log("write error " + e);
			}
		}
		
        /// <summary>
        /// Writes data.ToString() as plain text, not JSON and not encrypted, into the base
        /// directory under the given name; Read(string) returns that text unchanged.
        /// </summary>
        public static void Write<T>(T data, string filename) where T : class
        {
            string path = ReturnPath() + "/" + filename;
            try
            {
                File.WriteAllText(path, data.ToString(), Encoding.UTF8);
            }
            catch (IOException e)
            {
                Debug.Log("IO Exception " + e);
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Log("write error " + e);
            }
        }

		#endregion

		#region Read
		
        /// <summary>
        /// Reads ".../savedata{slot}", decrypts it and deserializes it into T; a missing or
        /// unreadable file gives null without logging.
        /// </summary>
        public static T Read<T>(int slot) where T : class
        {   
            string path = ReturnPath(slot);

            string text = null;
            try
            {
                text = File.ReadAllText(path, Encoding.UTF8);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException)
            {
                return null;
            }

            // Decryption and parsing run outside the try block, so their exceptions reach the
            // caller.
            text = CryptedFunction.DecryptString(text);	//暗号化されたテキストを復号する

            return JsonFx.Json.JsonReader.Deserialize<T>(text);
        }
		
        /// <summary>
        /// Returns the raw file text, or null when the file is missing or unreadable.
        /// </summary>
        public static string Read(string filename)
        {
            string path = ReturnPath() + "/" + filename;

            string text = null;
            try
            {
                text = File.ReadAllText(path, Encoding.UTF8);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException)
            {
                return null;
            }

            return text;
        }

		#endregion
		
        #region Delete
        
		public static bool Delete(int slot)
        {
            string path = ReturnPath(slot);

            try
            {
                // File.Delete does not throw for a missing file, so deleting an empty slot still
                // returns true.
                File.Delete(path);
            }
            catch (IOException e)
            {
                Debug.Log("IO Exception " + e);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Log("delete error " + e);
                return false;
            }
            
			return true;
        }

        public static bool Delete(string filename)
        {
            // Follows the same rules as the slot overload, with the path built from the base
            // directory and a "/" separator.
            string path = ReturnPath() + "/" + filename;
            try
            {
                File.Delete(path);
            }
            catch (IOException e)
            {
                Debug.Log("IO Exception " + e);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Log("delete error " + e);
                return false;
            }
            return true;
        }
		
		#endregion
		
        static string ReturnPath(int slot)
        {
            string path = null;
            switch (Application.platform)
            {
                //iPhone版
                case RuntimePlatform.IPhonePlayer:
                    path = string.Format(Application.persistentDataPath + "/savedata{0}", slot);
                    break;

                //Android版
                case RuntimePlatform.Android:
                    path = string.Format(Application.persistentDataPath + "/savedata{0}", slot);
                    break;

                default:
                    path = string.Format(Directory.GetCurrentDirectory() + "/savedata{0}", slot);
                    break;
            }
            return path;
        }

        /// <summary>
        /// Returns the base directory with no trailing separator, which is why the filename methods
        /// insert "/" themselves.
        /// </summary>
        public static string ReturnPath()
        {
            switch (Application.platform)
            {
                //iPhone版
                case RuntimePlatform.IPhonePlayer:
                    return Application.persistentDataPath;
                //Android版
                case RuntimePlatform.Android:
                    return Application.persistentDataPath;
                default:
                    return Directory.GetCurrentDirectory();
            }
        }

        /// <summary>
        /// Unlike the filename methods, this adds no separator, so fileName must begin with one to
        /// land inside the directory.
        /// </summary>
        public static string ReturnFilePath(string fileName)
        {
            switch (Application.platform) 
            {
                //iPhone版
                case RuntimePlatform.IPhonePlayer:
                    return Application.persistentDataPath + fileName;
                //Android版
                case RuntimePlatform.Android:
                    return Application.persistentDataPath + fileName;
                default:
                    return Directory.GetCurrentDirectory() + fileName;
            }
        }
				
        /// <summary>
        /// Builds a string of count characters drawn from the 10 digits and 52 ASCII letters; a
        /// count of 0 gives an empty string.
        /// </summary>
        public static string RandomFilename(int count)
        {
            var seed1 = "0123456789";
            var seed2 = "ABCDEFGHIJKLNMOPQRSTUVWXYZ";
            var seed3 = "abcdefghijklnmopqrstuvwxyz";
            System.Random rand = new System.Random();

            var wordSeed = seed1 + seed2 + seed3;
            char[] wordArray = new char[count];

            for (int i = 0; i < count; i++)
            {
                // Next's upper bound is exclusive, so index runs from 0 to 61 and every character
                // in wordSeed can be chosen.
                var index = rand.Next(0, wordSeed.Length);
                wordArray[i] = wordSeed[index];
            }

            return new string(wordArray);
        }
    }
}
