// Stand-in for the Unity engine's 2D physics: bodies with gravity, box and edge colliders as
// axis-aligned boxes, push-out from solid colliders, trigger messages and the queries the scripts make.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;

        /// <summary>A body of mass 1: an impulse changes the velocity at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force * (mode == ForceMode2D.Impulse ? 1f : Time.deltaTime);
    }

    internal struct Caja
    {
        public float minX, minY, maxX, maxY;

        public static Caja De(IEnumerable<Vector2> puntos) => new Caja
        {
            minX = puntos.Min(p => p.x), maxX = puntos.Max(p => p.x),
            minY = puntos.Min(p => p.y), maxY = puntos.Max(p => p.y)
        };

        public bool Solapa(Caja o) => minX < o.maxX && o.minX < maxX && minY < o.maxY && o.minY < maxY;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal abstract Caja Limites();

        internal Vector2 Punto(Vector2 local)
        {
            Vector3 escala = transform.lossyScale;
            return (Vector2)transform.position + new Vector2((local.x + offset.x) * escala.x, (local.y + offset.y) * escala.y);
        }

        internal Rigidbody2D Cuerpo()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                if (rb) return rb;
            }
            return null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Caja Limites() =>
            Caja.De(new[] { Punto(size * -0.5f), Punto(size * 0.5f) });
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        internal override Caja Limites() => Caja.De(points.Select(Punto));
    }

    /// <summary>
    /// The hit carries only the collider; Unity's RaycastHit2D also gives the point, normal,
    /// distance and fraction of the hit, which this stub leaves out.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignorados = new HashSet<(Collider2D, Collider2D)>();
        static readonly bool[,] capasIgnoradas = new bool[32, 32];
        static HashSet<(Collider2D, Collider2D)> contactos = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => ignorados.Add((collider1, collider2));

        /// <summary>The engine's collision matrix, a project setting kept across scene loads.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2) =>
            capasIgnoradas[layer1, layer2] = capasIgnoradas[layer2, layer1] = true;

        static bool Ignorados(Collider2D a, Collider2D b) =>
            ignorados.Contains((a, b)) || ignorados.Contains((b, a)) || capasIgnoradas[a.gameObject.layer, b.gameObject.layer];

        static List<Collider2D> Colliders(int mascara = -1) =>
            Motor.Vivos().SelectMany(g => g.components.OfType<Collider2D>())
                 .Where(c => c.enabled && (mascara & (1 << c.gameObject.layer)) != 0).ToList();

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = -1)
        {
            // The angle is ignored, so the box stays axis-aligned, while Unity rotates the box by
            // that many degrees.
            Caja caja = Caja.De(new[] { point - size * 0.5f, point + size * 0.5f });
            return Colliders(layerMask).FirstOrDefault(c => c.Limites().Solapa(caja));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Colliders(layerMask).Where(c =>
            {
                Caja k = c.Limites();
                float dx = point.x - Mathf.Clamp(point.x, k.minX, k.maxX), dy = point.y - Mathf.Clamp(point.y, k.minY, k.maxY);
                return dx * dx + dy * dy < radius * radius;
            }).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            RaycastHit2D golpe = default;
            float largo = direction.magnitude;
            if (largo == 0f) return golpe;
            Vector2 d = direction * (1f / largo);
            float mejor = distance;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Caja k = c.Limites();
                float entrada = float.NegativeInfinity, salida = float.PositiveInfinity;
                if (!Franja(origin.x, d.x, k.minX, k.maxX, ref entrada, ref salida)) continue;
                if (!Franja(origin.y, d.y, k.minY, k.maxY, ref entrada, ref salida)) continue;
                if (salida < entrada || salida < 0f) continue;
                float t = Math.Max(entrada, 0f);
                if (t > mejor) continue;
                mejor = t;
                golpe = new RaycastHit2D { collider = c };
            }
            return golpe;
        }

        static bool Franja(float o, float d, float min, float max, ref float entrada, ref float salida)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            entrada = Math.Max(entrada, Math.Min(t1, t2));
            salida = Math.Min(salida, Math.Max(t1, t2));
            return true;
        }

        internal static void Limpiar()
        {
            ignorados.Clear();
            contactos.Clear();
        }

        /// <summary>Gravity, movement and push-out for each body, then the trigger messages.</summary>
        internal static void Paso(float dt)
        {
            List<Collider2D> colliders = Colliders();
            List<Rigidbody2D> cuerpos = colliders.Select(c => c.Cuerpo()).ToList();
            foreach (Rigidbody2D rb in Motor.Vivos().SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                // Gravity and motion are applied once per frame with that frame's deltaTime rather
                // than on Unity's fixed timestep, and no mass, drag or body type is modelled.
                rb.velocity += gravity * (rb.gravityScale * dt);
                rb.transform.position += (Vector3)(rb.velocity * dt);
                // Only the body's own enabled, non-trigger BoxCollider2D components push it out,
                // and no OnCollisionEnter2D, OnCollisionStay2D or OnCollisionExit2D message is
                // ever sent, unlike Unity, which reports solid contacts as well as trigger ones.
                foreach (BoxCollider2D propio in rb.gameObject.components.OfType<BoxCollider2D>().Where(c => c.enabled && !c.isTrigger))
                    for (int i = 0; i < colliders.Count; i++)
                        if (!colliders[i].isTrigger && cuerpos[i] != rb && !Ignorados(propio, colliders[i])) Empujar(rb, propio.Limites(), colliders[i].Limites());
            }

            // The bodies have moved: each box is taken once for the trigger pairs.
            List<Caja> cajas = colliders.Select(c => c.Limites()).ToList();
            HashSet<(Collider2D, Collider2D)> actuales = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (cuerpos[i] == cuerpos[j] || Ignorados(a, b)) continue;
                    if (cajas[i].Solapa(cajas[j])) actuales.Add((a, b));
                }
            foreach ((Collider2D a, Collider2D b) in actuales)
                Contacto(a, b, contactos.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach ((Collider2D a, Collider2D b) in contactos)
                if (!actuales.Contains((a, b)) && a && b) Contacto(a, b, "OnTriggerExit2D");
            contactos = actuales;
        }

        static void Contacto(Collider2D a, Collider2D b, string mensaje)
        {
            Motor.Mensaje(a.gameObject, mensaje, b);
            Motor.Mensaje(b.gameObject, mensaje, a);
        }

        /// <summary>
        /// The body moves out along the single side of least overlap, and only the velocity into
        /// the solid is cut to zero; Unity's solver also applies friction and bounce from physics
        /// materials.
        /// </summary>
        static void Empujar(Rigidbody2D rb, Caja cuerpo, Caja solido)
        {
            if (!cuerpo.Solapa(solido)) return;
            float arriba = solido.maxY - cuerpo.minY, abajo = cuerpo.maxY - solido.minY;
            float derecha = solido.maxX - cuerpo.minX, izquierda = cuerpo.maxX - solido.minX;
            float menor = Math.Min(Math.Min(arriba, abajo), Math.Min(derecha, izquierda));
            Vector3 p = rb.transform.position;
            Vector2 v = rb.velocity;
            if (menor == arriba) { p.y += arriba; v.y = Math.Max(v.y, 0f); }
            else if (menor == abajo) { p.y -= abajo; v.y = Math.Min(v.y, 0f); }
            else if (menor == derecha) { p.x += derecha; v.x = Math.Max(v.x, 0f); }
            else { p.x -= izquierda; v.x = Math.Min(v.x, 0f); }
            rb.transform.position = p;
            rb.velocity = v;
        }
    }
}
