/*
 * Keeps a registry of objects whose tag-derived data can be cached, and applies cache commands to
 * one of them or to all. Objects that implement CacheInterface go in one list and receive the
 * calls themselves. Any other object is wrapped in a CachableObject, whose flags the registry sets
 * directly. Objects are matched by reference, and each per-object call searches the wrapped
 * objects before the interface list, stopping at the first match. The registry's own activation
 * flag changes only through the whole-set ActivateCache and DeactivateCache.
 */
namespace MauiLibraryNfc.St25Sdk.SysFile
{
    internal class TagCache
    {
        /// <summary>
        /// Static, so it applies to every instance. When set, Add and Remove call ShowCacheContent.
        /// </summary>
        public static bool DBG_CACHE_MANAGER;

        private bool mCacheActivated = true;
        /// <summary>
        /// Objects that manage their own cache state and receive each command directly.
        /// </summary>
        private List<CacheInterface> mCacheInterface = new List<CacheInterface>();
        /// <summary>
        /// Wrappers that carry activation and validity flags for objects with no cache logic of
        /// their own.
        /// </summary>
        private List<CachableObject> mCachableObjects = new List<CachableObject>();

        public void Add(object obj)
        {
            // Null objects and objects already registered by reference are ignored, so each object
            // appears only once.
            if (obj != null && !Contains(obj))
            {
                if (obj is CacheInterface)
                {
                    mCacheInterface.Add((CacheInterface)obj);
                }
                else
                {
                    // The object's ToString text at registration time is stored with the wrapper.
                    string src = obj.ToString();
                    mCachableObjects.Add(new CachableObject(obj, src));
                }
                if (DBG_CACHE_MANAGER)
                {
                    ShowCacheContent();
                }
            }
        }

        public void Remove(object obj)
        {
            if (obj != null)
            {
                if (obj is CacheInterface)
                {
                    // Stops at the first reference match. Add prevents duplicates, and returning
                    // right after Remove avoids iterating a changed list.
                    for (int i = 0; i < mCacheInterface.Count; i++)
                    {
                        CacheInterface cache = mCacheInterface[i];
                        if ((object)cache == obj)
                        {
                            mCacheInterface.Remove(cache);
                            if (DBG_CACHE_MANAGER)
                            {
                                ShowCacheContent();
                            }
                            return;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < mCachableObjects.Count; i++)
                    {
                        CachableObject cachable = mCachableObjects[i];
                        if (cachable.mObj == obj)
                        {
                            mCachableObjects.Remove(cachable);
                            if (DBG_CACHE_MANAGER)
                            {
                                ShowCacheContent();
                            }
                            return;
                        }
                    }
                }
                // Reached only when no entry matched; the debug display still runs.
                if (DBG_CACHE_MANAGER)
                {
                    ShowCacheContent();
                }
            }
        }

        public bool Contains(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The index is advanced inside the body, which works the same as a normal loop.
            for (int i = 0; i < mCachableObjects.Count;)
            {
                CachableObject cachable = mCachableObjects[i++];
                if (cachable.mObj == obj)
                {
                    return true;
                }
            }
            for (int i = 0; i < mCacheInterface.Count;)
            {
                CacheInterface cache = mCacheInterface[i++];
                if ((object)cache == obj)
                {
                    return true;
                }
            }
            return false;
        }

        public void InvalidateCache(object obj)
        {
            if (obj != null)
            {
                for (int i = 0; i < mCachableObjects.Count;)
                {
                    CachableObject cachable = mCachableObjects[i++];
                    if (cachable.mObj == obj)
                    {
                        // Only the wrapper's flag changes; the wrapped object itself is not told.
                        cachable.mCacheInvalidated = true;
                        return;
                    }
                }
                for (int i = 0; i < mCacheInterface.Count;)
                {
                    CacheInterface cache = mCacheInterface[i++];
                    if ((object)cache == obj)
                    {
                        cache.InvalidateCache();
                        return;
                    }
                }
            }
        }

        public void InvalidateCache()
        {
            // Interface objects are invalidated first, then the wrappers. An object matches at
            // most one list, so the order does not change the result.
            for (int i = 0; i < mCacheInterface.Count; i++)
            {
                CacheInterface cache = mCacheInterface[i];
                cache.InvalidateCache();
            }
            for (int i = 0; i < mCachableObjects.Count; i++)
            {
                CachableObject cachable = mCachableObjects[i];
                cachable.mCacheInvalidated = true;
            }
        }

        /**
         * Validate the data of the object in the Cache.
         *
         * @param obj the object to validate
         */
        public void ValidateCache(object obj)
        {
            if (obj != null)
            {
                for (int i = 0; i < mCachableObjects.Count;)
                {
                    CachableObject cachable = mCachableObjects[i++];
                    if (cachable.mObj == obj)
                    {
                        cachable.mCacheInvalidated = false;
                        return;
                    }
                }
                for (int i = 0; i < mCacheInterface.Count;)
                {
                    CacheInterface cache = mCacheInterface[i++];
                    if ((object)cache == obj)
                    {
                        cache.ValidateCache();
                        return;
                    }
                }
            }
        }

        /**
         * Validate the datas in cache.
         *
         */
        public void ValidateCache()
        {
            for (int i = 0; i < mCacheInterface.Count; i++)
            {
                CacheInterface cache = mCacheInterface[i];
                cache.ValidateCache();
            }
            for (int i = 0; i < mCachableObjects.Count; i++)
            {
                CachableObject cachable = mCachableObjects[i];
                cachable.mCacheInvalidated = false;
            }
        }

        /**
         * Active the caching of all object in the Cache.
         *
         */
        public void ActivateCache()
        {
            for (int i = 0; i < mCachableObjects.Count; i++)
            {
                CachableObject cachable = mCachableObjects[i];
                // Wrappers only get their flag set. Interface objects follow their own rules, and
                // SysFile, for example, also invalidates itself on activation.
                cachable.mCacheActivated = true;
            }
            for (int i = 0; i < mCacheInterface.Count; i++)
            {
                CacheInterface cache = mCacheInterface[i];
                cache.ActivateCache();
            }
            // Set only here and in DeactivateCache(); the per-object overloads leave it unchanged.
            mCacheActivated = true;
        }

        /**
         * Active the caching of the object in the Cache.
         *
         * @param obj the object to active the caching
         */
        public void ActivateCache(object obj)
        {
            if (obj != null)
            {
                for (int i = 0; i < mCachableObjects.Count;)
                {
                    CachableObject cachable = mCachableObjects[i++];
                    if (cachable.mObj == obj)
                    {
                        cachable.mCacheActivated = true;
                        return;
                    }
                }
                for (int i = 0; i < mCacheInterface.Count;)
                {
                    CacheInterface cache = mCacheInterface[i++];
                    if ((object)cache == obj)
                    {
                        cache.ActivateCache();
                        return;
                    }
                }
            }
        }

        /**
         * Dectivate the caching of all object in the Cache.
         *
         */
        public void DeactivateCache()
        {
            for (int i = 0; i < mCachableObjects.Count; i++)
            {
                CachableObject cachable = mCachableObjects[i];
                cachable.mCacheActivated = false;
            }
            for (int i = 0; i < mCacheInterface.Count; i++)
            {
                CacheInterface cache = mCacheInterface[i];
                cache.DeactivateCache();
            }
            mCacheActivated = false;
        }

        /**
         * Deactive the caching of the object in the Cache.
         *
         * @param obj the object to active the caching
         */
        public void DeactivateCache(object obj)
        {
            if (obj != null)
            {
                for (int i = 0; i < mCachableObjects.Count;)
                {
                    CachableObject cachable = mCachableObjects[i++];
                    if (cachable.mObj == obj)
                    {
                        cachable.mCacheActivated = false;
                        return;
                    }
                }
                for (int i = 0; i < mCacheInterface.Count;)
                {
                    CacheInterface cache = mCacheInterface[i++];
                    if ((object)cache == obj)
                    {
                        cache.DeactivateCache();
                        return;
                    }
                }
            }
        }

        /**
         * Update all object cache.
         */
        public void UpdateCache()
        {
            // Interface objects refresh by their own rules: SysFile rereads the tag at once when
            // active, and STAreaContent only invalidates. Wrappers are just marked invalid, to be
            // refilled by whoever owns them.
            for (int i = 0; i < mCacheInterface.Count; i++)
            {
                CacheInterface cache = mCacheInterface[i];
                cache.UpdateCache();
            }
            for (int i = 0; i < mCachableObjects.Count; i++)
            {
                CachableObject cachable = mCachableObjects[i];
                cachable.mCacheInvalidated = true;
            }
        }

        /// <summary>
        /// Called when DBG_CACHE_MANAGER is set, and has no body.
        /// </summary>
        private void ShowCacheContent()
        {
        }

        /**
         * Return true is the object cache is valid.
         * If the cache is not activated the method will return false.
         *
         * @param obj the object to know
         *
         * @return true is the object cache is valid, false otherwise
         */
        public bool IsCacheValid(object obj)
        {
            // Null and unregistered objects both give false. Only the valid flag is consulted, not
            // the activation flag.
            if (obj == null)
            {
                return false;
            }
            for (int i = 0; i < mCachableObjects.Count;)
            {
                CachableObject cachable = mCachableObjects[i++];
                if (cachable.mObj == obj)
                {
                    return !cachable.mCacheInvalidated;
                }
            }
            for (int i = 0; i < mCacheInterface.Count;)
            {
                CacheInterface cache = mCacheInterface[i++];
                if ((object)cache == obj)
                {
                    return cache.IsCacheValid();
                }
            }
            return false;
        }

        /// <summary>
        /// True only when every entry is valid, so an empty registry returns true.
        /// </summary>
        public bool IsCacheValid()
        {
            for (int i = 0; i < mCachableObjects.Count;)
            {
                CachableObject cachable = mCachableObjects[i++];
                if (cachable.mCacheInvalidated)
                {
                    return false;
                }
            }
            for (int i = 0; i < mCacheInterface.Count;)
            {
                CacheInterface cache = mCacheInterface[i++];
                if (!cache.IsCacheValid())
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsCacheActivated(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Unregistered objects give false, the same as a deactivated one.
            for (int i = 0; i < mCachableObjects.Count;)
            {
                CachableObject cachable = mCachableObjects[i++];
                if (cachable.mObj == obj)
                {
                    return cachable.mCacheActivated;
                }
            }
            for (int i = 0; i < mCacheInterface.Count;)
            {
                CacheInterface cache = mCacheInterface[i++];
                if ((object)cache == obj)
                {
                    return cache.IsCacheActivated();
                }
            }
            return false;
        }

        public bool IsCacheActivated()
        {
            // Reflects only the last whole-set activate or deactivate call. The per-object
            // overloads do not change it.
            return mCacheActivated;
        }
    }
}
