/*
 * Tracks a view's state as active or inactive, each with a progress stage that can be none,
 * pending or ready, plus running when active. Apply moves the state by an action. Repeating an
 * action that already holds is a no-op. Any combination that is not listed throws
 * InvalidOperationException, and an unlisted action throws ApplicationException. Enter and Leave
 * switch between the active and inactive halves and keep the stage, while Clear drops the stage
 * and keeps the half.
 */
using System;

internal sealed class StateTransitionMachine
{
    /// <summary>
    /// Starts at the enum's default value until Reset sets it.
    /// </summary>
    private ViewState currentState;

    public ViewState CurrentState
    {
        get { return this.currentState; }
    }

    public void Apply(ViewAction action)
    {
        switch (action)
        {
            // Reset is accepted from any state.
            case ViewAction.Reset:
                this.currentState = ViewState.Inactive;
                return;

            case ViewAction.Clear:
                switch (this.currentState)
                {
                    case ViewState.Inactive:
                        return;
                    case ViewState.InactivePending:
                    case ViewState.InactiveReady:
                        this.currentState = ViewState.Inactive;
                        return;
                    case ViewState.Active:
                        return;
                    case ViewState.ActivePending:
                    case ViewState.ActiveReady:
                    case ViewState.ActiveRunning:
                        this.currentState = ViewState.Active;
                        return;
                }
                // Reached only for a state value none of the cases list, which then throws below.
                break;

            case ViewAction.Enter:
                switch (this.currentState)
                {
                    case ViewState.Inactive:
                        this.currentState = ViewState.Active;
                        return;
                    case ViewState.InactivePending:
                        this.currentState = ViewState.ActivePending;
                        return;
                    case ViewState.InactiveReady:
                        this.currentState = ViewState.ActiveReady;
                        return;
                    case ViewState.Active:
                    case ViewState.ActivePending:
                    case ViewState.ActiveReady:
                    case ViewState.ActiveRunning:
                        return;
                }
                break;

            case ViewAction.Leave:
                switch (this.currentState)
                {
                    case ViewState.Inactive:
                    case ViewState.InactivePending:
                    case ViewState.InactiveReady:
                        return;
                    case ViewState.Active:
                        this.currentState = ViewState.Inactive;
                        return;
                    case ViewState.ActivePending:
                        // The pending stage survives leaving, so entering again resumes it.
                        this.currentState = ViewState.InactivePending;
                        return;
                    case ViewState.ActiveReady:
                    case ViewState.ActiveRunning:
                        // Running cannot continue while inactive, so it falls back to ready;
                        // entering again gives ActiveReady, and Start is needed to run.
                        this.currentState = ViewState.InactiveReady;
                        return;
                }
                break;

            // Only an active view with no stage may request. For example, Request in ActiveReady
            // throws "Invalid command Request for state ActiveReady."
            case ViewAction.Request:
                switch (this.currentState)
                {
                    case ViewState.Active:
                        this.currentState = ViewState.ActivePending;
                        return;
                    case ViewState.ActivePending:
                        return;
                }
                break;

            // Prepare may skip the pending stage, going straight from Active to ActiveReady.
            case ViewAction.Prepare:
                switch (this.currentState)
                {
                    case ViewState.Active:
                    case ViewState.ActivePending:
                        this.currentState = ViewState.ActiveReady;
                        return;
                    case ViewState.ActiveReady:
                        return;
                }
                break;

            // Start needs a prior Prepare; from Active or ActivePending it throws.
            case ViewAction.Start:
                switch (this.currentState)
                {
                    case ViewState.ActiveReady:
                        this.currentState = ViewState.ActiveRunning;
                        return;
                    case ViewState.ActiveRunning:
                        return;
                }
                break;

            // Stop is a no-op in the active states that are not running and throws in any inactive
            // state.
            case ViewAction.Stop:
                switch (this.currentState)
                {
                    case ViewState.Active:
                    case ViewState.ActivePending:
                    case ViewState.ActiveReady:
                        return;
                    case ViewState.ActiveRunning:
                        this.currentState = ViewState.ActiveReady;
                        return;
                }
                break;

            default:
                throw new ApplicationException(string.Format("Unknown command {0}.", action));
        }

        // Every accepted transition returns inside its case, so only rejected combinations reach
        // this throw.
        throw new InvalidOperationException(string.Format("Invalid command {0} for state {1}.", action, this.currentState));
    }
}
