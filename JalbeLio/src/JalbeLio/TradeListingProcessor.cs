using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace JalbeLio
{
    /// <summary>
    /// Queue for processing incoming trade listings one at a time.
    /// </summary>
    public class TradeListingProcessor : IDisposable
    {
        private readonly Queue<PoeTradeListing> _listingQueue = new Queue<PoeTradeListing>();
        /// <summary>
        /// Ids are removed only by ClearQueue. A listing seen once is rejected later even after it
        /// has been handled, and the set grows until cleared.
        /// </summary>
        private readonly HashSet<string> _processedListingIds = new HashSet<string>(); // Track processed listings
        private readonly object _queueLock = new object();
        private readonly SemaphoreSlim _processSemaphore = new SemaphoreSlim(1, 1);
        private CancellationTokenSource _cancellationTokenSource;
        private Task _processingTask;
        private bool _isRunning = false;
        
        /// <summary>
        /// Event handlers for processing pipeline
        /// </summary>
        public event Func<PoeTradeListing, Task> OnPriceQueryRequired;
        public event Action<PoeTradeListing> OnSendToChat;
        public event Action<PoeTradeListing> OnOpenInBrowser;
        public event Action<PoeTradeListing, Exception> OnProcessingError;
        
        /// <summary>
        /// Number of items currently in the processing queue
        /// </summary>
        public int QueueCount
        {
            // Queue<T> is not thread-safe, so even reads take the same lock as the writers.
            get { lock (_queueLock) { return _listingQueue.Count; } }
        }
        
        /// <summary>
        /// Indicates if the processor is currently running
        /// </summary>
        public bool IsRunning => _isRunning;
        
        /// <summary>
        /// Start the processing pipeline
        /// </summary>
        public void Start()
        {
            if (_isRunning) return;
            
            _cancellationTokenSource = new CancellationTokenSource();
            _processingTask = Task.Run(() => ProcessQueueAsync(_cancellationTokenSource.Token));
            _isRunning = true;
        }
        
        /// <summary>
        /// Stop the processing pipeline
        /// </summary>
        public async Task StopAsync()
        {
            if (!_isRunning) return;
            
            _cancellationTokenSource?.Cancel();
            
            if (_processingTask != null)
            {
                try
                {
                    await _processingTask;
                }
                catch (OperationCanceledException)
                {
                    // Expected when cancelling
                }
            }
            
            _isRunning = false;
        }
        
        /// <summary>
        /// Add a trade listing to the processing queue with deduplication
        /// </summary>
        public bool EnqueueListing(PoeTradeListing listing)
        {
            // Returns false for null, for a stopped processor and for an id already seen.
            if (listing == null || !_isRunning) return false;
            
            lock (_queueLock)
            {
                // Check and mark happen under one lock, so two callers with the same id cannot
                // both enqueue it.
                if (_processedListingIds.Contains(listing.Id))
                    return false; // Skip duplicate
                
                _listingQueue.Enqueue(listing);
                _processedListingIds.Add(listing.Id);
            }
            
            return true;
        }
        
        /// <summary>
        /// Async method that runs the main processing loop
        /// </summary>
        private async Task ProcessQueueAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                PoeTradeListing listingToProcess = null;

                try
                {
                    // Dequeue next listing
                    lock (_queueLock)
                    {
                        if (_listingQueue.Count > 0)
                        {
                            listingToProcess = _listingQueue.Dequeue();
                        }
                    }
                    
                    // Only the dequeue holds the lock. Handlers run outside it, so EnqueueListing
                    // is not blocked while a price query is awaited.
                    if (listingToProcess != null)
                    {
                        // With several subscribers, Invoke returns only the last one's task, so
                        // only that one is awaited. Ignored is read after this await, so a price
                        // handler can mark the listing before the chat and browser handlers run.
                        await (OnPriceQueryRequired?.Invoke(listingToProcess) ?? Task.CompletedTask);

                        if (!listingToProcess.Ignored)
                        {
                            OnSendToChat?.Invoke(listingToProcess);
                            OnOpenInBrowser?.Invoke(listingToProcess);
                        }
                    }
                    else
                    {
                        // No items to process, wait briefly
                        await Task.Delay(50, token);
                    }
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Only a cancellation of this loop ends it; a handler's own (a timed-out
                    // request) is reported below like any other error.
                    break; // Cancellation requested
                }
                catch (Exception ex)
                {
                    // Report error but continue processing
                    System.Diagnostics.Debug.WriteLine($"Error in TradeListingProcessor: {ex.Message}");
                    OnProcessingError?.Invoke(listingToProcess, ex);
                    // A cancellation during this delay escapes the loop's catch and ends the task
                    // as cancelled, which StopAsync catches.
                    await Task.Delay(100, token);
                }
            }
        }
        
        /// <summary>
        /// Clear all pending items from the queue
        /// </summary>
        public void ClearQueue()
        {
            lock (_queueLock)
            {
                _listingQueue.Clear();
                // Clearing the ids too lets previously seen listings be queued again.
                _processedListingIds.Clear();
            }
            
            // Also cancel any in-progress processing
            try
            {
                // Cancelling here ends the processing loop, not only the current listing, so the
                // processor counts as stopped and Start runs it again.
                _cancellationTokenSource?.Cancel();
                _isRunning = false;
            }
            catch { }
        }
        
        public void Dispose()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
                // Waits at most one second. The exception Wait throws for a cancelled task is
                // swallowed by the catch.
                _processingTask?.Wait(1000);
            }
            catch { }
            finally
            {
                // ClearQueue cancels the token source, so it runs before that source is disposed.
                ClearQueue();
                _cancellationTokenSource?.Dispose();
                _processSemaphore?.Dispose();
                _isRunning = false;
            }
        }
        
        /// <summary>
        /// Peek at the next item without removing it (for debugging)
        /// </summary>
        public PoeTradeListing PeekNextListing()
        {
            lock (_queueLock)
            {
                return _listingQueue.Count > 0 ? _listingQueue.Peek() : null;
            }
        }
    }
}
