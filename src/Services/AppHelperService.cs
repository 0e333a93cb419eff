/*
 * Exposes the ApplicationType that AddSharedClient received, fixed at construction.
 */
using Shared.Client.Interfaces;
using Shared.Common.Enums;

namespace Shared.Client.Services;

public class AppHelperService : IAppHelperService
{
    public AppHelperService(ApplicationType applicationType)
    {
        ApplicationType = applicationType;
    }

    public ApplicationType ApplicationType { get; }
}
