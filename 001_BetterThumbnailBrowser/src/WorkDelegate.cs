// Asked by a synchronous background job between units of work; returns true to cancel the job.
internal delegate bool WorkDelegate();
