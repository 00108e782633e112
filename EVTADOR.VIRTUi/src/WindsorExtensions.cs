/*
 * Thin extension methods over the Castle Windsor container and kernel. They give one-line
 * component registration, with or without a lifestyle, and Resolve overloads that take a plain
 * IDictionary of constructor arguments and turn it into Windsor Arguments. This lets callers such
 * as SecurityManager pass a Hashtable keyed by parameter name.
 */
using System.Collections;
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// The registration and resolve calls the program makes on the container, on Castle Windsor 6.
    /// </summary>
    public static class WindsorExtensions
    {
        public static void AddComponent<TService, TImplementation>(this IWindsorContainer container)
            where TService : class where TImplementation : TService
        {
            container.Register(Component.For<TService>().ImplementedBy<TImplementation>());
        }

        public static void AddComponentWithLifestyle<TService, TImplementation>(this IWindsorContainer container, LifestyleType lifestyle)
            where TService : class where TImplementation : TService
        {
            container.Register(Component.For<TService>().ImplementedBy<TImplementation>().LifeStyle.Is(lifestyle));
        }

        public static T Resolve<T>(this IWindsorContainer container, IDictionary arguments)
        {
            return container.Resolve<T>(ToArguments(arguments));
        }

        public static T Resolve<T>(this IKernel kernel, IDictionary arguments)
        {
            return kernel.Resolve<T>(ToArguments(arguments));
        }

        private static Arguments ToArguments(IDictionary dictionary)
        {
            Arguments arguments = new Arguments();
            // Each key must be a string, since the cast throws otherwise; it is added as a named
            // argument and matched against constructor parameter names.
            foreach (DictionaryEntry entry in dictionary)
                arguments.AddNamed((string)entry.Key, entry.Value);
            return arguments;
        }
    }
}
