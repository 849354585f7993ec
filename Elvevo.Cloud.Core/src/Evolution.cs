/*
 * Autofac module that registers each type in this assembly whose namespace is Elvevo.Cloud.Core
 * and whose name ends in Core, under all the interfaces it implements.
 */
using Autofac;

namespace Elvevo.Cloud.Injection
{
    /// <summary>
    /// 注册核心层：每个 Elvevo.Cloud.Core 的 *Core 类按其接口注册
    /// </summary>
    public class Evolution : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAssemblyTypes(ThisAssembly)
                .Where(t => t.Namespace == "Elvevo.Cloud.Core" && t.Name.EndsWith("Core"))
                .AsImplementedInterfaces();
        }
    }
}
