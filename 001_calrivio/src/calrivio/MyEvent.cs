/*
 * Event wrappers over EventBase for delegates taking zero, two or three arguments. Invoke runs the
 * inherited CallAll, and each Call override invokes a given delegate with the arguments Invoke
 * stored.
 */
using enum2int;

namespace calrivio
{
    public class MyEvent : EventBase<MyEvent.EventFunc>
    {
        public delegate void EventFunc();

        public void Invoke()
        {
            CallAll();
        }

        protected override void Call(EventFunc f)
        {
            f();
        }
    }

    public class MyEvent<T1, T2> : EventBase<MyEvent<T1, T2>.EventFunc>
    {
        public delegate void EventFunc(T1 arg1, T2 arg2);

        private T1 arg1 = default(T1);
        private T2 arg2 = default(T2);

        public void Invoke(T1 arg1, T2 arg2)
        {
            // Arguments are kept in fields because Call receives only the delegate. They are reset
            // to default afterwards so the event no longer holds them.
            this.arg1 = arg1;
            this.arg2 = arg2;
            CallAll();
            this.arg1 = default(T1);
            this.arg2 = default(T2);
        }

        protected override void Call(EventFunc f)
        {
            f(arg1, arg2);
        }
    }

    public class MyEvent<T1, T2, T3> : EventBase<MyEvent<T1, T2, T3>.EventFunc>
    {
        public delegate void EventFunc(T1 arg1, T2 arg2, T3 arg3);

        private T1 arg1 = default(T1);
        private T2 arg2 = default(T2);
        private T3 arg3 = default(T3);

        public void Invoke(T1 arg1, T2 arg2, T3 arg3)
        {
            // Same store, call and reset pattern as the two-argument form.
            this.arg1 = arg1;
            this.arg2 = arg2;
            this.arg3 = arg3;
            CallAll();
            this.arg1 = default(T1);
            this.arg2 = default(T2);
            this.arg3 = default(T3);
        }

        protected override void Call(EventFunc f)
        {
            f(arg1, arg2, arg3);
        }
    }
}
