using System.Collections.Generic;

public abstract class Command
{
    public abstract void Execute();
}

/// <summary>
/// A step of a tutorial's queue: when it is done, the next step in the queue runs.
/// </summary>
public abstract class QueueCommand : Command
{
    private readonly Queue<Command> commandQueue;

    protected QueueCommand(Queue<Command> commandQueue)
    {
        this.commandQueue = commandQueue;
    }

    protected void Done()
    {
        if (commandQueue.Count > 0)
        {
            commandQueue.Dequeue().Execute();
        }
    }
}
