using System.Collections;
using System.Collections.Generic;
using QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders
{
  /// <summary>
  /// The summary data providers of a tree view, one for each summary operation.
  /// </summary>
  public sealed class SummaryDataProvidersRepository : IEnumerable<ISummaryDataProvider>
  {
    readonly List<ISummaryDataProvider> providers = new List<ISummaryDataProvider>();
    TreeAction repositoryChanged;

    /// <summary>
    /// Private, so instances come only from Create with the standard provider set.
    /// </summary>
    SummaryDataProvidersRepository()
    {
    }

    /// <summary>
    /// Creates a repository holding the standard providers (None, Count, Max, Min, Average, Sum).
    /// </summary>
    public static SummaryDataProvidersRepository Create()
    {
      SummaryDataProvidersRepository repository = new SummaryDataProvidersRepository();
      repository.Add(new NoneSummaryDataProvider());
      repository.Add(new CountSummaryDataProvider());
      repository.Add(new MaxSummaryDataProvider());
      repository.Add(new MinSummaryDataProvider());
      repository.Add(new AverageSummaryDataProvider());
      repository.Add(new SumSummaryDataProvider());
      return repository;
    }

    /// <summary>
    /// Occurs when a provider of the repository changes.
    /// </summary>
    public event TreeAction RepositoryChanged { add { repositoryChanged += value; } remove { repositoryChanged -= value; } }

    /// <summary>
    /// Gets the provider of the operation, or null when no provider serves it.
    /// </summary>
    public ISummaryDataProvider this[eSummaryOperation operation]
    {
      get
      {
        foreach (ISummaryDataProvider provider in providers)
        {
          // Returns the first provider registered for the operation.
          if (provider.Operation == operation) return provider;
        }
        return null;
      }
    }

    void Add(ISummaryDataProvider provider)
    {
      providers.Add(provider);
      // Each provider's change is forwarded as RepositoryChanged; providers are never removed, so
      // the handler stays attached for the repository's lifetime.
      provider.ProviderChanged += OnRepositoryChanged;
    }

    void OnRepositoryChanged()
    {
      // No invocation when nobody is subscribed.
      repositoryChanged?.Invoke();
    }

    public IEnumerator<ISummaryDataProvider> GetEnumerator()
    {
      return providers.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
