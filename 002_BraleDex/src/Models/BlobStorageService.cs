/*
 * Uploads a byte array to a cloud blob container and returns the blob's absolute URI. The storage
 * account, blob client and container reference are static, built once from
 * Settings.StorageConnection and Settings.StorageContainer when the class is first used, so every
 * upload goes to the same container. Each upload gets a fresh GUID name under the biblioteca/
 * prefix that keeps the original extension, and a content type is chosen from that extension
 * before the stream is sent.
 */
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using BraleDex.Entities;

using System;
using System.IO;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class BlobStorageService
    {
        /// <summary>
        /// Credenciales de almacenamiento para acceder a las carpetas de Azure
        /// </summary>
        private static readonly CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(Settings.StorageConnection);
        private static readonly CloudBlobClient blobClient = cloudStorageAccount.CreateCloudBlobClient();
        private static readonly CloudBlobContainer blobContainer = blobClient.GetContainerReference(Settings.StorageContainer);

        /// <summary>
        /// Modelo base para subir archivos a Azure
        /// </summary>
        /// <param name="file">Archivo que se subirá</param>
        /// <param name="filename">Nombre original del archivo</param>
        /// <returns>URI del archivo almacenado</returns>
        public static async Task<string> UploadBlob(byte[] file, string filename)
        {
            MemoryStream ms = new MemoryStream(file);

            if (blobContainer != null)
            {
                var extension = Path.GetExtension(filename).ToLower();
                // Only the lowercased extension of filename is kept, so Foto.JPG becomes
                // biblioteca/<guid>.jpg, and two uploads of the same file get different blob
                // names.
                var fileName = $"biblioteca/{Guid.NewGuid()}{extension}";
                var blob = blobContainer.GetBlockBlobReference(fileName);

                switch (extension)
                {
                    case ".xml": blob.Properties.ContentType = "application/xml"; break;
                    case ".pdf": blob.Properties.ContentType = "application/pdf"; break;
                    case ".png": blob.Properties.ContentType = "image/png"; break;
                    case ".svg": blob.Properties.ContentType = "image/svg+xml"; break;
                    case ".jpg": blob.Properties.ContentType = "image/jpg"; break;
                    case ".jpeg": blob.Properties.ContentType = "image/jpeg"; break;
                    case ".mp3": blob.Properties.ContentType = "audio/mpeg"; break;
                    case ".mp4": blob.Properties.ContentType = "video/mp4"; break;
                    // Extensions not listed here leave ContentType unset on the blob.
                    default: break;
                }

                await blob.UploadFromStreamAsync(ms);
                return blob.Uri.AbsoluteUri;
            }

            // Reached only when the container reference is null, in which case the caller gets
            // string.Empty instead of a URI.
            return string.Empty;
        }
    }
}
