using System.IO;
using UnityEngine;

namespace CrossPromoPopup
{
    /// <summary>
    /// The promo image cache: files under CacheFolder, their sizes in ExtendedPlayerPrefs.
    /// </summary>
    public static class CrossPromoUtil
    {
        /// <summary>
        /// Set when the class loads on the main thread, so SaveFile's worker thread calls no engine API.
        /// </summary>
        public static readonly string CacheFolder = Path.Combine(Application.persistentDataPath, "PromoCache");

        public static string GetFileName(string url)
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// The cached image with the sizes StoreImageSizes kept, or null when it is not cached.
        /// </summary>
        public static Texture2D GetCachedImage(string fileName)
        {
            string path = Path.Combine(CacheFolder, fileName);
            int width = ExtendedPlayerPrefs.GetInt("promo_image_width_" + fileName);
            int height = ExtendedPlayerPrefs.GetInt("promo_image_height_" + fileName);
            if (!File.Exists(path) || width == 0 || height == 0)
            {
                return null;
            }
            Texture2D texture = new Texture2D(width, height);
            texture.LoadImage(File.ReadAllBytes(path));
            texture.name = fileName;
            return texture;
        }

        public static void StoreImageSizes(string fileName, int width, int height)
        {
            ExtendedPlayerPrefs.SetInt("promo_image_width_" + fileName, width);
            ExtendedPlayerPrefs.SetInt("promo_image_height_" + fileName, height);
        }

        public static void SaveFile(byte[] data, string fileName, int width, int height)
        {
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllBytes(Path.Combine(CacheFolder, fileName), data);
        }

        public static Sprite ConvertTextureToSprite(Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
