/*
 * The library as a game uses it: services and the message bus, entities on the cell grid, a
 * manifest loaded from a file, and one JSON-RPC call to the stand-in server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.WebServices.JsonRPC;
using Stubs;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // The message bus is registered first and the manager is then installed as the global
            // locator, so later lookups through either path reach the same bus instance.
            var services = new ServiceManager();
            services.RegisterSingleton<IMessageBus, MessageBus>(null);
            ServiceLocator.Instance = services;
            var bus = services.GetService<IMessageBus>();

            services.RegisterSingleton<EntityManager, EntityManager>(null);
            var entityManager = services.GetService<EntityManager>();
            // Each entity has a one-cell local shape, CellSet(0, 0, 1, 1), anchored at the given
            // cell: the house at [2:2], the tree at [6:6].
            var house = CreateEntity(bus, 2, 2);
            var tree = CreateEntity(bus, 6, 6);
            entityManager.AddEntity(house);
            entityManager.AddEntity(tree);
            // The tree's SpatialStatePublisherModule puts the move on the bus. The two lines below
            // print how many entities the manager finds at the old cell and at the new one, so
            // they show whether its cell lookup followed the move.
            tree.Spatial.MoveTo(Cell.GetCell(10, 3));
            Console.WriteLine("Entities at the old cell [6:6]: " + entityManager.GetNonGroundEntitiesAt(Cell.GetCell(6, 6)).Count());
            Console.WriteLine("Entities at the new cell [10:3]: " + entityManager.GetNonGroundEntitiesAt(Cell.GetCell(10, 3)).Count());

            // The "N" format gives 32 hex digits without hyphens, so each run gets a folder of its
            // own.
            string folder = Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string textFile = Path.Combine(folder, "empty.xml");
            File.WriteAllText(textFile, "<manifest/>");
            string manifestFile = Path.Combine(folder, "manifest.xml");
            // The outer manifest lists a single resource: the inner file, of type "manifest",
            // loaded by "file", with preload set.
            File.WriteAllText(manifestFile, "<manifest><resources><resource url=\"" + textFile + "\" type=\"manifest\" loader=\"file\" preload=\"true\"/></resources></manifest>");
            var resources = new ResourceManager();
            var manifestLoader = new ManifestLoader(new XmlGraphSerializerFactory());
            // These registrations form a loop: "resources" elements go to the resource manager,
            // its "manifest" resources go back to the manifest loader, and "file" resources are
            // read by FileResourceLoader.
            manifestLoader.AddLoader("resources", resources);
            resources.AddResourceTypeHandler("manifest", manifestLoader);
            resources.AddResourceLoader("file", new FileResourceLoader());
            // FileResourceLoader runs the handler's routine to its end before returning, so
            // IsPreloadDone is read only after the manifest has been handled, and the folder can
            // then be deleted.
            new FileResourceLoader().LoadResource(new ResourceDefinition { location = manifestFile, typeHandler = manifestLoader });
            Console.WriteLine("IsPreloadDone: " + resources.IsPreloadDone);
            Directory.Delete(folder, true);

            int port = JsonRpcServer.FreePort();
            using (var server = new JsonRpcServer(port))
            {
                server.Start();
                // HttpWebMessageQueue finishes posts on another thread and only queues them. The
                // loop below keeps calling Update on the updater that holds remoteServices, so the
                // answer is picked up on this thread.
                var updater = new ApplicationUpdater();
                var remoteServices = new RemoteServices(new HttpWebMessageQueue());
                updater.AddUpdatable(remoteServices);
                var service = new BaseService(remoteServices, "http://127.0.0.1:" + port);
                string answer = null;
                // Either callback sets answer, so it stays null until the call succeeds or fails.
                // The two trailing arguments, 2 and 3, are the call's parameters, and the result
                // is read as an int.
                new JsonRpcAsyncCall<int>(service, "rpc", "sum").Call(
                    result => answer = "sum(2, 3) = " + result,
                    error => answer = "error: " + error.message,
                    2, 3);
                // Polls for at most 10 seconds; each pass passes 0.01 as dtime and sleeps 10 ms,
                // about 1000 passes in the worst case.
                var watch = Stopwatch.StartNew();
                while (answer == null && watch.Elapsed < TimeSpan.FromSeconds(10))
                {
                    updater.Update(0.01f);
                    Thread.Sleep(10);
                }
                Console.WriteLine(answer ?? "no answer");
            }
        }

        /// <summary>
        /// Spatial and Renderer are both set before the entity is returned, since adding it to a
        /// collection reads its occupied cells and its renderer layer; Init then places it at (x,
        /// y).
        /// </summary>
        private static GameEntity CreateEntity(IMessageBus bus, int x, int y)
        {
            var entity = new GameEntity();
            var spatial = new SpatialModule(entity);
            entity.Spatial = spatial;
            entity.AddModule(new SpatialStatePublisherModule(bus));
            entity.Renderer = new SpriteRenderModule { Layer = "GameObject" };
            spatial.Init(x, y, new CellSet(0, 0, 1, 1));
            return entity;
        }
    }
}
