/*
 * Builds string-keyed parameter dictionaries fluently. Each Builder owns its own ParamsHelper, put
 * adds an entry and returns the same builder, and build returns that dictionary.
 */
using System;
using System.Collections.Generic;
using WinSDK.Common.Def.Utils;
using WinSDK.Common;

namespace WinSDK.Client {
    public class ParamsHelper {
        private Dictionary<string, object> parameters = new Dictionary<string, object>() ;
        

        /// <summary>
        /// Derives from Singleton&lt;Builder&gt;, yet both createParams overloads create a fresh
        /// Builder with new.
        /// </summary>
        public class  Builder : Singleton<Builder>{
            ParamsHelper mHelper = new ParamsHelper();

            /// <summary>
            /// Uses Add, so putting the same key twice throws ArgumentException.
            /// </summary>
            public Builder put(string key, Object value) {
                mHelper.parameters.Add(key, value);

                return this;
            }

            /// <summary>
            /// Returns the live dictionary rather than a copy, so later put calls also change a map
            /// that was already returned.
            /// </summary>
            public Dictionary<string, object> build() {

                return mHelper.parameters;
            }
        }

        public static Builder createParams() {
            Builder builder = new Builder();

            return builder;
        }

        public static Dictionary<string, object> createParams(String key, Object value) {
            ParamsHelper.Builder builder = new Builder();

            return builder.put(key, value).build();
        }
    }
}
