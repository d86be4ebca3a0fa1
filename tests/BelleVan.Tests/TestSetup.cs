// The app's parts share one main loop, one radio, one NFC adapter and Application.Current: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
