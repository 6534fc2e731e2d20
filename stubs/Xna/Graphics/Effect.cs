// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): Effect. Shaders do nothing here: the
// effect has one technique with one pass, Begin/End are no-ops, parameters only keep their values.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect
    {
        internal Effect()
        {
            Parameters = new EffectParameterCollection();
            CurrentTechnique = new EffectTechnique();
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechnique CurrentTechnique { get; private set; }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                // An unknown name adds and returns a new parameter in this stub, unlike XNA, which
                // gives null for a name the effect does not have.
                if (!parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    parameters.Add(name, parameter);
                }
                return parameter;
            }
        }
    }

    public class EffectParameter
    {
        private object value;

        internal EffectParameter()
        {
        }

        public void SetValue(Vector4 value)
        {
            this.value = value;
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique()
        {
            Passes = new EffectPassCollection(new List<EffectPass> { new EffectPass() });
        }

        public EffectPassCollection Passes { get; private set; }
    }

    public sealed class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> passes)
            : base(passes)
        {
        }
    }

    public class EffectPass
    {
        internal EffectPass()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
