namespace Elvevo.Cloud.Comm
{
	using MassTransit;
	using MassTransit.RabbitMqTransport;
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// RabbitMQ的帮助类
	/// </summary>
	public class RabbitMQHelp
	{
		/// <summary>
		/// RabbitMQ全局总线对象
		/// </summary>
		public static IBusControl BusControl { get; set; }

		/// <summary>
		/// 生成RabbitMQ全局总线对象
		/// </summary>
		private static IBusControl Bus(Action<IRabbitMqBusFactoryConfigurator, IRabbitMqHost> action = null)
		{
			// The bus is created on first use; a call with an action (a receive) creates a bus of
			// its own, so its endpoint is configured even when a bus already exists.
			if (BusControl == null || action != null)
			{
				BusControl = MassTransit.Bus.Factory.CreateUsingRabbitMq(sbc =>
				{
					IRabbitMqHost host = sbc.Host(new Uri(Config.GetConfigString("RabbitMQUrl")), hostsbc =>
					{
						hostsbc.Username(Config.GetConfigString("RabbitMQUsername"));
						hostsbc.Password(Config.GetConfigString("RabbitMQPassword"));
					});

					action?.Invoke(sbc, host);
				});
			}
			return BusControl;
		}

		/// <summary>
		/// 往RabbitMQ消息队列发布消息
		/// </summary>
		public static async Task PushMessage(string exchange, object obj)
		{
			try
			{
				var bus = Bus();
				// The queue name is appended to the configured address with no separator added.
				Uri uri = new Uri($"{Config.GetConfigString("RabbitMQUrl")}{exchange}"); //要发布的消息队列名称           
				var sendpoint = await bus.GetSendEndpoint(uri);
				await sendpoint.Send(obj);
			}
			catch (Exception ex)
			{
				// Failures are logged and swallowed, so callers never see the exception.
				Log.WriteLogByError($"{LOG_COMM.Prefix_RabbitError}{DateTime.Now.Date}", ex);
			}
		}

		/// <summary>
		/// 接收RabbitMQ消息队列发来的消息
		/// </summary>
		public static void ReceiveMessage(string exchange, object consumer)
		{
			try
			{
				//核心区域(自启动注册监听的队列)
				var bus = Bus((cfg, host) =>
				{
					//设置消息队列名称(监听的队列，队列不存在则创建)
					cfg.ReceiveEndpoint(host, exchange, epcfg =>
					{
						epcfg.Instance(consumer);
					});
				});

				// Receive endpoints start listening only once the bus is started.
				bus.Start();
			}
			catch (Exception ex)
			{
				Log.WriteLogByError($"{LOG_COMM.Prefix_RabbitReceive}{DateTime.Now.Date}", ex);
			}
		}
	}
}
