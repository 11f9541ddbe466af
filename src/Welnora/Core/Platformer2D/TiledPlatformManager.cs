/*
 * Builds platform colliders from tile GameObjects. Init collects the container's children when no
 * tiles are given, sorts them, and groups them into rows by exact local y. For each row it creates
 * PlatformCollider instances from a resource template, starting a new one wherever a gap breaks
 * the row. Each collider and its tiles are then placed under a new "Platform" Primitive2D inside
 * the container. Init may run only once per component.
 */
using System;
using System.Collections.Generic;
using Welnora.Core.Utils;
using UnityEngine;

namespace Welnora.Core.Platformer2D
{
    public class TiledPlatformManager : MonoBehaviour
    {

        public List<GameObject> AllTiles { get; private set; }

        public List<PlatformCollider> PlatformColliders { get; private set; }

        public List<Primitive2D> Platforms { get; private set; }

        [SerializeField]
        private GameObject _container;

        [SerializeField]
        private bool _initOnAwake;

        [SerializeField]
        private string _colliderTemplatePath = "Platforms/PlatformCollider";

        private Dictionary<float, List<GameObject>> _platformsByYCoordinate;

        private bool _initialized;

        /// <summary>
        /// An explicit container replaces the serialized one; if neither is set, this component's
        /// own GameObject is used.
        /// </summary>
        public void Init(List<GameObject> tiles = null, GameObject container = null)
        {
            if (_initialized) {
                throw new UnityException("Can't initialize twise.");
            }

            if (container) {
                _container = container;
            }

            if (!_container) {
                _container = gameObject;
            }

            // Order matters: colliders need the sorted tiles and rows, and grouping needs the
            // finished colliders.
            InitTiles(tiles);
            UpdateColliders();
            GroupPlatforms();

            _initialized = true;
        }

        private void Awake()
        {
            if (_initOnAwake) {
                Init();
            }
        }

        private void InitTiles(List<GameObject> tiles)
        {
            if (tiles == null) {
                tiles = new List<GameObject>();

                // Only direct children of the container are taken.
                foreach (Transform child in _container.transform) {
                    tiles.Add(child.gameObject);
                }
            }

            AllTiles = tiles;
            // The given list is sorted in place and kept as AllTiles; AddPart compares each tile
            // with the last one added, so this order decides where colliders split.
            AllTiles.Sort(new Util.CompareX());
        }

        private void UpdateColliders()
        {
            CreatePlatforms();
            CreatePlatformColliders();

        }

        private void CreatePlatforms()
        {
            _platformsByYCoordinate = new Dictionary<float, List<GameObject>>();

            foreach (var tile in AllTiles) {
                // Rows are keyed by exact float y, so tiles whose y differs only slightly land in
                // separate rows.
                var y = tile.transform.localPosition.y;
                List<GameObject> platform;

                if (!_platformsByYCoordinate.TryGetValue(y, out platform)) {
                    var list = new List<GameObject>();
                    _platformsByYCoordinate[y] = list;
                    platform = list;
                }

                platform.Add(tile);
            }
        }

        private PlatformCollider CreatePlatform()
        {
            var platformCollider = Util.Create<PlatformCollider>(_colliderTemplatePath);
            Util.AddChild(_container, platformCollider.gameObject);
            // PlatformColliders must already exist; CreatePlatformColliders creates it before its
            // first call here.
            PlatformColliders.Add(platformCollider);
            return platformCollider;
        }

        private void CreatePlatformColliders()
        {
            PlatformColliders = new List<PlatformCollider>();

            // Dictionary key order is not defined, so colliders are not ordered by row height.
            foreach (var platformKey in _platformsByYCoordinate.Keys) {
                var collider = CreatePlatform();
                _platformsByYCoordinate[platformKey].ForEach(platformPart => {
                    // A rejected tile starts a new collider: tiles at x 0, 1, 2, 4 with width 1
                    // give two colliders, holding 3 parts and 1 part.
                    if (!collider.AddPart(platformPart)) {
                        collider = CreatePlatform();
                        collider.AddPart(platformPart);
                    }
                });
            }
        }

        private void GroupPlatforms()
        {
            Platforms = new List<Primitive2D>();

            // Each collider gets its own Platform wrapper, with the collider and its tiles as
            // children.
            PlatformColliders.ForEach(collider => {

                var primitive = new GameObject("Platform").AddComponent<Primitive2D>();

                Util.AddChild(_container, primitive.gameObject);
                primitive.position = collider.position; //Parent has an identity transform
                primitive.addChild(collider, true);
                primitive.addChildren(collider.Parts, true);
                Platforms.Add(primitive);

            });
        }
    }
}
