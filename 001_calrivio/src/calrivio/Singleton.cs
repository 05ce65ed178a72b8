/*
 * Gives each T one shared instance, set by the static constructor: new T() for reference types,
 * default(T) for value types, read through Instance.
 */
namespace calrivio
{
    public class Singleton<T> where T :  new()
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                return instance;
            }
        }


        static Singleton()
        {
            T temp = default(T);

            if (temp != null)
            {
                temp = default(T);
                instance = temp;
            }
            else
                instance = new T();
        }

        public Singleton()
        { }
    }
}
