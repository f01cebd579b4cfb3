// Handler of a background job's progress and finish events.
internal delegate void JobEventHandler(object sender, ProgressEventArgs e);
