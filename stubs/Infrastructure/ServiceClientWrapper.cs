// Stands in for the product infrastructure's WCF client factory: instead of opening a channel to the service at the
// address the named setting holds, it calls a local instance of the service class.
using System;

namespace MELRILIX.Infrastructure.ServiceModel.Factories
{
    public static class ServiceClientWrapper
    {
        public static TResult UseService<TService, TResult>(string addressSetting, Func<TService, TResult> call, string serviceName)
            where TService : new()
        {
            return call(new TService());
        }
    }
}
