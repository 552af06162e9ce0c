/*
 * Stores the current level as a one-line text file under the user's local application data folder,
 * in a developer folder followed by a game folder. Saving, deleting and loading each rebuild that
 * path on their own and create any missing folders first. A separate method reads and removes an
 * older save kept in isolated storage, so a caller can move it to the new location.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;

namespace Sokoban.WebApplication
{
    public class GameSaver
    {
        /// <summary>
        /// These two names form the folder chain LocalApplicationData/developerName/gameName that
        /// holds fileName.
        /// </summary>
        string developerName = "Pinewood Studio";
        string gameName = "Sokoban";

        /// <summary>
        /// The same file name is used both in isolated storage for the legacy save and on disk for
        /// the current save.
        /// </summary>
        public string fileName = "savefile.txt";

        /// <summary>
        /// The directories are created parent first, because the game folder sits inside the
        /// developer folder.
        /// </summary>
        public void SaveGame(int level)
        {
            // Get path where file will be saved

            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), developerName);
            if ( ! Directory.Exists(path)) Directory.CreateDirectory(path);

            string gamePath = Path.Combine(path, gameName);
            if ( ! Directory.Exists(gamePath)) Directory.CreateDirectory(gamePath);

            string fullPath = Path.Combine(gamePath, fileName);
            
            // File.Create truncates any existing save, so the file always holds just the latest
            // level followed by a newline.
            using (FileStream fileStream = File.Create(fullPath))
            {
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    writer.WriteLine(level);
                }
            }
        }

        /// <summary>
        /// This method creates the folders even though it only deletes a file. If no save exists,
        /// nothing else happens.
        /// </summary>
        public void DeleteGame()
        {
            // Get path where file will be saved

            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), developerName);
            if ( ! Directory.Exists(path))
                Directory.CreateDirectory(path);

            string gamePath = Path.Combine(path, gameName);
            if ( ! Directory.Exists(gamePath))
                Directory.CreateDirectory(gamePath);

            string fullPath = Path.Combine(gamePath, fileName);

            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// Reads the first line of a legacy save file in isolated storage and deletes that file.
        /// Returns an empty string if there is no legacy save.
        /// </summary>
        public string LoadLegacyAndDeleteGame()
        {
            string text = "";

            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isolatedStorage.FileExists(fileName))
                {
                    using (IsolatedStorageFileStream stream = isolatedStorage.OpenFile(fileName, FileMode.Open))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            text = reader.ReadLine();
                        }
                    }

                    // The file is deleted only after the reader and stream are disposed, so it is
                    // no longer open when it is removed.
                    isolatedStorage.DeleteFile(fileName);                        
                }
            }
            
            return text;
        }
        
        /// <summary>
        /// Returns the saved level, or -1 when there is no usable save.
        /// </summary>
        public int LoadGame()
        {
            string text = "";

            // Get path where file will be saved
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), developerName);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            string gamePath = Path.Combine(path, gameName);
            if (!Directory.Exists(gamePath))
                Directory.CreateDirectory(gamePath);

            string fullPath = Path.Combine(gamePath, fileName);
                
            if (File.Exists(fullPath))
            {
                using (FileStream fileStream = File.Open(fullPath, FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(fileStream))
                    {
                        text = reader.ReadLine();
                    }
                }
            }
            
            // TryParse fails on an empty string, on null (which ReadLine returns for an empty
            // file) and on non-numeric text. For example, "12" returns 12, while a missing file or
            // "abc" returns -1.
            if (Int32.TryParse(text, out int num))
            { 
                // File exists
                return num;
            }

            // No valid save
            return -1;
        }
    }
}
