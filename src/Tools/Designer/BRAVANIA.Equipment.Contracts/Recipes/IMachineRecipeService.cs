/*
 * Defines a single machine's recipe draft workflow: load or save the draft, import it from JSON
 * text or export it to a string, publish it, and build a run recipe from it. Draft is exposed both
 * untyped and as a typed reference.
 */
namespace BRAVANIA.Equipment.Recipes;

/// <summary>Machine-owned recipe drafts.</summary>
public interface IMachineRecipeService
{
    string MachineId { get; }
    IRecipeNode Draft { get; }

    System.Threading.Tasks.Task LoadDraftAsync(System.Threading.CancellationToken cancellationToken = default);
    System.Threading.Tasks.Task SaveDraftAsync(System.Threading.CancellationToken cancellationToken = default);
    System.Threading.Tasks.Task ImportDraftAsync(string json, System.Threading.CancellationToken cancellationToken = default);
    string ExportDraft();
    System.Threading.Tasks.Task PublishAsync(System.Threading.CancellationToken cancellationToken = default);
    /// <summary>
    /// T must be a reference type that implements IRecipeNode.
    /// </summary>
    T GetDraft<T>() where T : class, IRecipeNode;
    /// <summary>
    /// Produces a run recipe of type T asynchronously and honours the cancellation token.
    /// </summary>
    System.Threading.Tasks.Task<T> CreateRunRecipeAsync<T>(System.Threading.CancellationToken cancellationToken = default) where T : class, IRecipeNode;
}
