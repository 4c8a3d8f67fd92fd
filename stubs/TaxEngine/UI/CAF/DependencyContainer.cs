// Stands in for the tax UI's CAF dependency container: registers types by name and resolves them, handed on to the Unity container.
using System;
using Unity;

namespace MELRILIX.Tax.UI.CAF
{
    public class DependencyContainer : IDisposable
    {
        private readonly UnityContainer m_container = new UnityContainer();

        public void RegisterType<TFrom, TTo>(string name) where TTo : TFrom
        {
            m_container.RegisterType<TFrom, TTo>(name);
        }

        public T Resolve<T>(string name)
        {
            return m_container.Resolve<T>(name);
        }

        public void Dispose()
        {
            m_container.Dispose();
        }
    }
}
