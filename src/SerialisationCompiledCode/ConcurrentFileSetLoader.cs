/*
 * Loads every file reachable from one starting path by following the references inside each loaded
 * file, using a fixed number of worker tasks that share one lock-guarded set of lists. Load queues
 * the initial path, starts the workers and blocks until they all stop. Each worker repeatedly
 * takes a queued path, awaits the supplied load function, stores the result and queues any
 * referenced paths not yet seen. Workers stop once an exception is recorded or nothing is queued
 * or in flight, and the first recorded exception is rethrown from Load. Lookup and iteration
 * refuse to run while work remains.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SerialisationCompiledCode
{
    /// <summary>
    /// TFilePath is used both as a dictionary key and with List.Contains, so its equality decides
    /// whether two references name the same file.
    /// </summary>
    public class ConcurrentFileSetLoader<TLoadedFile, TFilePath>
    {
        /// <summary>
        /// Awaited once for each distinct path; any exception it throws is rewrapped with the
        /// path's display string and ends the whole load.
        /// </summary>
        public delegate Task<TLoadedFile> FileLoadFuncDelegate(TFilePath filePath);

        /// <summary>
        /// Called while the lock is held; each path passed to onReferenceFound re-enters the lock,
        /// which Monitor allows on the same thread.
        /// </summary>
        public delegate void ForEachReferencedFileDelegate(TLoadedFile fileToScanForReferences, Action<TFilePath> onReferenceFound);

        /// <summary>
        /// Used only to prefix exception messages with a readable form of the path.
        /// </summary>
        public delegate string TFilePathToUIStringDelegate(TFilePath filePath);

        private TFilePath InitialFilePath;

        private ForEachReferencedFileDelegate ForEachReferencedFile;
        private TFilePathToUIStringDelegate TFilePathToUIString;

        /// <summary>
        /// Guards all four collections below; every read or write of them takes this lock.
        /// </summary>
        Object Lock = new Object();
        /// <summary>
        /// A path sits in at most one of LoadedFiles, FilesInFlight and ToLoad at a time, moving
        /// from ToLoad to FilesInFlight to LoadedFiles.
        /// </summary>
        Dictionary<TFilePath, TLoadedFile> LoadedFiles = new Dictionary<TFilePath, TLoadedFile>();
        List<TFilePath> FilesInFlight = new List<TFilePath>();
        List<TFilePath> ToLoad = new List<TFilePath>();
        List<Exception> TaskExceptions = new List<Exception>();

        /// <summary>
        /// Private so that instances only come from Load, which always runs the workers before
        /// returning.
        /// </summary>
        private ConcurrentFileSetLoader() { }

        public static ConcurrentFileSetLoader<TLoadedFile, TFilePath> Load(
            TFilePath initialFilePath,
            int workerConcurrency,
            FileLoadFuncDelegate loadFile,
            ForEachReferencedFileDelegate forEachReferencedFileRelPath,
            TFilePathToUIStringDelegate filePathToUIStringDelegate)
        {
            ConcurrentFileSetLoader<TLoadedFile, TFilePath> manager = new ConcurrentFileSetLoader<TLoadedFile, TFilePath>();
            manager.ForEachReferencedFile = forEachReferencedFileRelPath;
            manager.TFilePathToUIString = filePathToUIStringDelegate;
            manager.InitialFilePath = initialFilePath;
            // The path must be queued before the workers start, or their first termination check
            // would see empty lists and every worker would exit at once.
            manager.ConsiderAddingReferencedFile(initialFilePath);
            List<Task> tasks = new List<Task>();
            // With a workerConcurrency of zero no task runs and Load returns with the initial path
            // still queued, so every later lookup throws.
            for (int i = 0; i < workerConcurrency; ++i)
            {
                tasks.Add(Task.Run(async () =>
                {
                    try
                    {
                        while (!manager.LoaderTasksShouldTerminateNow())
                        {
                            // An empty queue with files still in flight is not the end, because
                            // those loads may queue new references, so the worker polls every 25
                            // ms instead of exiting.
                            if (manager.TryGetJob(out TFilePath filePath))
                            {
                                try
                                {
                                    TLoadedFile file = await loadFile(filePath);
                                    manager.StoreCompletedFileResult(filePath, file);
                                }
                                catch (Exception e)
                                {
                                    // Only the message of the inner exception is kept; the outer
                                    // catch records this wrapped exception.
                                    throw manager.FileException(filePath, e.Message);
                                }
                            }
                            else
                            {
                                await Task.Delay(millisecondsDelay: 25);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Recording makes the next termination check of every worker true, so the
                        // others exit after finishing any load already under way.
                        manager.RecordException(e);
                    }
                }));
            }
            Task.WaitAll(tasks.ToArray());
            if (manager.TaskExceptions.Count > 0)
            {
                // Only the first recorded exception is thrown; any others gathered from parallel
                // workers are dropped.
                throw manager.TaskExceptions[0];
            }
            return manager;
        }

        public TLoadedFile GetFileByRelativePath(TFilePath filePath)
        {
            // A lookup is refused while paths are still queued or in flight.
            if (!LoaderTasksShouldTerminateNow())
            {
                throw FileException(filePath, "Cannot lookup file because loader tasks are still active.");
            }
            if (LoadedFiles.TryGetValue(filePath, out TLoadedFile? value))
            {
                return value;
            }
            throw FileException(filePath, "Cannot resolve this file path beccause path is not found.");
        }

        public void ForEachLoadedFile(Action<TFilePath, TLoadedFile> action)
        {
            if (!LoaderTasksShouldTerminateNow())
            {
                throw new Exception("ConcurrentFileSetLoader: Cannot iterate file set because loader tasks are still active.");
            }
            // Follows Dictionary enumeration order, which is not the order in which files were
            // loaded.
            foreach (var (k, v) in LoadedFiles)
            {
                action(k, v);
            }
        }

        /// <summary>
        /// Throws the same exceptions as GetFileByRelativePath, including while loading is
        /// unfinished.
        /// </summary>
        public TLoadedFile InitialFile => GetFileByRelativePath(InitialFilePath);

        private void ConsiderAddingReferencedFile(TFilePath filePath)
        {
            lock (Lock)
            {
                // Skipping paths already known in any of the three collections ignores duplicate
                // references and ensures that reference cycles end; the list searches are linear
                // in their size.
                if (!LoadedFiles.ContainsKey(filePath) && !ToLoad.Contains(filePath) && !FilesInFlight.Contains(filePath))
                {
                    ToLoad.Add(filePath);
                }
            }
        }

        private void EnqueueMissingFilesFrom(TLoadedFile loadedFile)
        {
            ForEachReferencedFile(loadedFile, ConsiderAddingReferencedFile);
        }

        private bool LoaderTasksShouldTerminateNow()
        {
            lock (Lock)
            {
                // True when a failure has been recorded or when both work lists are empty; loaded
                // files alone do not count.
                return TaskExceptions.Count > 0 || (FilesInFlight.Count == 0 && ToLoad.Count == 0);
            }
        }

        private void RecordException(Exception e)
        {
            lock (Lock)
            {
                TaskExceptions.Add(e);
            }
        }

        private bool TryGetJob(out TFilePath filePath)
        {
            lock (Lock)
            {
                // Takes the most recently queued path, so references are explored last-in,
                // first-out.
                int len = ToLoad.Count;
                if (len > 0)
                {
                    filePath = ToLoad[len - 1];
                    ToLoad.RemoveAt(len - 1);
                    FilesInFlight.Add(filePath);
                    return true;
                }
                // The default value is only a placeholder; callers must ignore it when false is
                // returned.
                filePath = default!;
                return false;
            }
        }

        private void StoreCompletedFileResult(TFilePath filePath, TLoadedFile loadedFile)
        {
            lock (Lock)
            {
                // Storing twice would make Dictionary.Add throw anyway; this check raises the
                // loader's own message with the path first.
                if (LoadedFiles.ContainsKey(filePath))
                {
                    throw FileException(filePath, "ConcurrentFileSetLoader has failed because file is already loaded.");
                }
                if (!FilesInFlight.Contains(filePath))
                {
                    throw FileException(filePath, "ConcurrentFileSetLoader has failed.  This file cannot be recorded as loaded, as it wasn't in-flight.");
                }
                // Removing from FilesInFlight, storing and queuing the references all happen under
                // one lock, so no worker can see both lists empty between this file finishing and
                // its references arriving.
                FilesInFlight.Remove(filePath);
                LoadedFiles.Add(filePath, loadedFile);
                EnqueueMissingFilesFrom(loadedFile);
            }
        }

        private Exception FileException(TFilePath filePath, string message)
        {
            // A message starting with "(" is appended directly, giving "path(detail)"; any other
            // gets a separator, giving "path: detail".
            var preFix = message.StartsWith("(") ? "" : ": ";
            return new ConcurrentFileSetLoaderException($"{TFilePathToUIString(filePath)}{preFix}{message}");
        }
    }

    public class ConcurrentFileSetLoaderException : Exception
    {
        public ConcurrentFileSetLoaderException(string message) : base(message) { }
    }
}
