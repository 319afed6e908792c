// Stand-in for the game's network client: carries requests to the stand-in bag server as JSON text,
// and its replies and pushes back, delivered in order on the frame, as the game's client does.
using GameServer;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameNetClient
{
    public class LocalGameClient : INDGameClient
    {
        readonly BagServer server;
        readonly Queue<Action> inbox = new Queue<Action>();
        readonly Dictionary<string, List<KeyValuePair<Delegate, Action<JsonData>>>> subscribers = new Dictionary<string, List<KeyValuePair<Delegate, Action<JsonData>>>>();

        public LocalGameClient(BagServer server)
        {
            this.server = server;
            server.Pushed += (route, text) => inbox.Enqueue(() =>
            {
                foreach (var subscriber in Subscribers(route).ToArray())
                {
                    subscriber.Value(JsonMapper.ToObject(text));
                }
            });
        }

        /// <summary>
        /// Delivers the replies and pushes that came in before this frame; the host calls it each
        /// frame. Nothing arrives inside the call that caused it.
        /// </summary>
        public void Update()
        {
            for (int count = inbox.Count; count > 0; count--)
            {
                inbox.Dequeue()();
            }
        }

        /// <summary>
        /// The reply is read through DeSerialize when its code is 200, else only its error code.
        /// </summary>
        public void SendRequest<TResponse>(HttpMsgRequest request, Action<TResponse> callback) where TResponse : HttpMsgResponse, new()
        {
            int httpCode = server.Handle(request.route, JsonHelper.WriteObject(request).ToJson(), out string reply);
            inbox.Enqueue(() =>
            {
                var json = JsonMapper.ToObject(reply);
                var response = new TResponse { HttpCode = httpCode };
                if (httpCode == 200)
                {
                    response.DeSerialize(json);
                }
                else
                {
                    response.code = JsonHelper.ReadBaseType<string>(json, "code");
                }
                callback?.Invoke(response);
            });
        }

        /// <summary>
        /// A null route subscribes on the message's own route.
        /// </summary>
        public void Subscribe<T>(Action<T> handler, string route) where T : MsgBaseResponse, new()
        {
            Subscribers(route ?? new T().route).Add(new KeyValuePair<Delegate, Action<JsonData>>(handler, json => handler(JsonHelper.ReadObject<T>(json))));
        }

        public void UnSubscribe<T>(Action<T> handler, string route) where T : MsgBaseResponse, new()
        {
            Subscribers(route ?? new T().route).RemoveAll(x => x.Key.Equals(handler));
        }

        List<KeyValuePair<Delegate, Action<JsonData>>> Subscribers(string route)
        {
            if (!subscribers.TryGetValue(route, out var list))
            {
                subscribers[route] = list = new List<KeyValuePair<Delegate, Action<JsonData>>>();
            }
            return list;
        }
    }
}
