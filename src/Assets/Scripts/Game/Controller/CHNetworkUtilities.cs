/*
 * Downloads a Facebook user's square profile picture and caches its bytes on disk for a short
 * time. The lazily created singleton is not a MonoBehaviour, so callers pass a MonoBehaviour that
 * runs the download coroutines. A fresh cached file is read through a file URL. Otherwise the
 * Graph API is asked for the picture URL, which is then downloaded and, when caching is on,
 * written under a name made from the MD5 hash of the request path.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using Facebook.Unity;

namespace CHNetwork
{
    public class CHNetworkUtilities
    {
        public static CHNetworkUtilities Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new CHNetworkUtilities();
                }

                return instance;
            }
        }

        private CHNetworkUtilities()
        {

        }

        public bool IsNetworkReachable ()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Returns false only when requester or callback is null; otherwise it returns true once
        /// the request has started, and results arrive later through the callback. An empty
        /// userIdentifier requests the picture of the logged-in user.
        /// </summary>
        public bool DownloadFacebookUserProfilePicture (string userIdentifier, bool useCache, MonoBehaviour requester, CHNUDownloadCallback callback)
        {
            if(requester == null || callback == null)
            {
                return false;
            }

            // Construct url for the picture of the user 
            var url = (string.IsNullOrEmpty(userIdentifier) ? "me" : string.Empty + userIdentifier) + 
                      "/picture?type=square&width=100&height=100&redirect=false";

            // Construct a local filepath path for the url
            var filePath = useCache ? GetCachedFilePath(url) : string.Empty;

            if(filePath.Length > 0)
            {
                requester.StartCoroutine(DownloadURL(filePath, string.Empty, callback));
            }
            else
            {
                FB.API(url, HttpMethod.GET, result => 
                {   
                    if(!result.Cancelled && result.ResultDictionary != null)
                    {
                        // The picture address is read from the url key inside the response's data
                        // object; without it, nothing is downloaded.
                        var dataValue = result.ResultDictionary["data"] as IDictionary;
                        var urlKey = "url";

                        if(dataValue != null && dataValue.Contains(urlKey))
                        {   
                            // The cache path is built the same way as in GetCachedFilePath, so a
                            // later call finds this file.
                            requester.StartCoroutine(DownloadURL(dataValue[urlKey] as string, useCache ? Application.persistentDataPath + '/' + GetMD5Hash(url) : string.Empty, callback));        
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Failed to retrieve FB profile picture");
                        callback("Failed to retrieve FB profile picture", null);
                    }
                });
            }

            return true;
        }

        /// <summary>
        /// The callback always receives an empty message, so callers check the WWW object's error
        /// and bytes. Failed downloads are not written to the cache.
        /// </summary>
        private IEnumerator DownloadURL(string urlPath, string cachePathToWrite, CHNUDownloadCallback callback)
        {
            var service = new WWW(urlPath);
            yield return service;

            if(!string.IsNullOrEmpty(cachePathToWrite) && service.error == null)
            {
                File.WriteAllBytes(cachePathToWrite, service.bytes);
            }

            if(callback != null)
            {
                callback(string.Empty, service);
            }
        }

        private string GetCachedFilePath (string url)
        {
            if(string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            var result = string.Empty;

            var path = Application.persistentDataPath;
            path = path + '/' + GetMD5Hash(url);

            // Files older than CACHE_EXPIRY_MIN minutes are deleted so that the picture is fetched
            // again. Example: a file written 20 minutes ago exceeds 15 and is removed.
            if(File.Exists(path))
            {
                var lastMod = File.GetLastWriteTimeUtc(path);
                var now = System.DateTime.UtcNow;
                var elapsed = now.Subtract(lastMod).TotalMinutes;

                if(elapsed <= CACHE_EXPIRY_MIN)
                {
                    result = "file://" + path;
                }
                else
                {
                    File.Delete(path);
                }
            }

            Debug.Log("Cached file path " + result + " for url " + url);
            return result;
        }

        /// <summary>
        /// ASCII-encodes the text and returns its MD5 hash as lowercase hex, two characters per
        /// byte, so 32 characters for the 16-byte hash.
        /// </summary>
        private static string GetMD5Hash (string unhashed)
        {
            var encodedValue = Encoding.ASCII.GetBytes(unhashed);
            var hasher = MD5.Create();
            var hash = hasher.ComputeHash(encodedValue);

            var concat = new StringBuilder();

            for (var i = 0; i < hash.Length; i++)
            {
                concat.Append(hash[i].ToString("x2"));
            }

            return concat.ToString();
        }

        private static CHNetworkUtilities instance = null;

        private const float CACHE_EXPIRY_MIN = 15.0f;
    }
}
