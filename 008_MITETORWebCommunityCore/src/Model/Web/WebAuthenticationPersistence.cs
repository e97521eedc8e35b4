/*
 * Loads, saves and deletes per-id credential values in a credential manager for a fixed list of
 * keys given at construction. Each operation first sets the manager's Domain to the id, so Has,
 * Get, Put and Del act on that id's entries. The Domain is not reset afterwards. Loading is
 * all-or-nothing, and plugin failures become empty results or silence instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MITETOR.WebCommunity.Core.Exceptions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETORCredentialStorageLib;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class WebAuthenticationPersistence : IWebAuthenticationPersistence
    {
        private INOSCredentialManager MITETORCredentialManager { get; set; }

        public WebAuthenticationPersistence(INOSCredentialManager mitetorCredentialManager, IList<string> keys)
        {
            Keys = keys;
            MITETORCredentialManager = mitetorCredentialManager;
        }

        public IList<string> Keys { get; private set; }

        /// <summary>
        /// Returns null as soon as any key is missing: with keys a and b but only a stored, the
        /// result is null. It returns an empty dictionary on an ExternalException, and also when
        /// Keys is empty.
        /// </summary>
        public IDictionary<string, string> LoadAuthenticationData(string id)
        {
            try
            {
                PointToId(id);

                IDictionary<string, string> loadedData = new Dictionary<string, string>();

                foreach (string key in Keys)
                {
                    if (MITETORCredentialManager.Has(key))
                    {
                        loadedData[key] = MITETORCredentialManager.Get(key);
                    }
                    else
                    {
                        return null;
                    }
                }

                return loadedData;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                return new Dictionary<string, string>();
            }
        }

        public void StoreAuthenticationData(string id, IDictionary<string, string> data)
        {
            // Every key in Keys must appear in data, but extra keys are allowed and stored too:
            // Keys {a,b} with data {a,b,c} gives an intersection of 2, which passes. Intersect is
            // distinct, so a Keys list with a duplicate always fails this check.
            if (data.Keys.Intersect(Keys).ToList().Count != Keys.Count)
            {
                throw new ApplicationException("Dictionary doesn't contain all Keys");
            }
            try
            {
                PointToId(id);

                // Writes every data key, including extras. An ExternalException part-way leaves
                // the earlier keys written and is swallowed.
                foreach (string key in data.Keys)
                {
                    this.MITETORCredentialManager.Put(key, data[key]);
                }
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
            }
        }

        public IDictionary<string, string> DeleteAuthenticationData(string id)
        {
            try
            {
                // The load also sets the Domain, so the deletes below act on the same id. Only
                // keys in Keys are loaded and therefore deleted.
                IDictionary<string, string> loadedData = LoadAuthenticationData(id);

                // If any key is missing, nothing is deleted and the result is empty.
                if (loadedData == null)
                    return new Dictionary<string, string>();

                foreach (string key in loadedData.Keys)
                {
                    this.MITETORCredentialManager.Del(key);
                }
                // Returns the values that were removed.
                return loadedData;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                return new Dictionary<string, string>();
            }
        }

        private void PointToId(string id)
        {
            this.MITETORCredentialManager.Domain = id;
        }
    }

}
