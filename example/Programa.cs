using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the level from lines on standard input, until it ends:
///   N inputs        runs N frames of 1/60 s holding the comma-separated inputs (buttons by name,
///                   keys by KeyCode name, axes as Name=value), then prints a status line;
///   > Obj.member(args), > Obj.member = value, > Obj.member
///                   on the object of that name, calls a public method of one of its components,
///                   sets a public field or prints a value, as a timeline signal, a UnityEvent or a
///                   script outside the game would.
/// </summary>
public static class Programa
{
    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Nivel.Cargar();
        string linea;
        while ((linea = Console.ReadLine()) != null)
        {
            string salida = Ejecutar(linea);
            if (salida != null) Console.WriteLine(salida);
        }
    }

    public static string Ejecutar(string linea)
    {
        linea = linea.Trim();
        if (linea.Length == 0 || linea.StartsWith("#")) return null;
        try
        {
            if (linea.StartsWith(">")) return Ordenar(linea.Substring(1).Trim());
            int espacio = linea.IndexOf(' ');
            Jugar(int.Parse(espacio < 0 ? linea : linea[..espacio]), espacio < 0 ? new string[0] : linea[(espacio + 1)..].Split(','));
            return Estado();
        }
        catch (Exception e)
        {
            return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message;
        }
    }

    /// <summary>Runs the frames holding only the given inputs.</summary>
    public static void Jugar(int frames, params string[] entradas)
    {
        Input.botones.Clear();
        Input.teclas.Clear();
        Input.ejes.Clear();
        foreach (string entrada in entradas.Select(e => e.Trim()).Where(e => e.Length > 0))
        {
            int igual = entrada.IndexOf('=');
            if (igual >= 0) Input.ejes[entrada[..igual].Trim()] = float.Parse(entrada[(igual + 1)..], CultureInfo.InvariantCulture);
            else if (Enum.TryParse(entrada, out KeyCode tecla)) Input.teclas.Add(tecla);
            else Input.botones.Add(entrada);
        }
        Motor.Avanzar(frames);
    }

    static string Estado()
    {
        GameObject heroe = GameObject.Find("Licarion");
        Player p = heroe.GetComponent<Player>();
        Estadisticas e = heroe.GetComponent<Estadisticas>();
        string texto = $"t={Time.time:0.00} Licarion {p.nuevoEstado} \"{heroe.GetComponent<Animator>().estadoActual}\" pos={(Vector2)heroe.transform.position}"
            + $" vel={heroe.GetComponent<Rigidbody2D>().velocity} salud={e.saludActual} magia={e.magiaActual}"
            + $" aguante={e.aguanteActual:0.#} flechas={heroe.GetComponent<Ataques>().carcajActual}";
        foreach (Characters c in UnityEngine.Object.FindObjectsOfType<Characters>().Where(c => !(c is Player)))
            texto += $" | {c.name} {c.estado} {c.vidaActual} {c.tag}";
        return texto + $" | contador={GameObject.Find("Game Master").GetComponent<GameMaster>().contador}";
    }

    static string Ordenar(string orden)
    {
        string camino = orden, valor = null;
        string[] argumentos = null;
        // Only a trailing (...) is a call: a copy's name, "Flecha(Clone)", holds parentheses too.
        if (orden.EndsWith(")"))
        {
            int parentesis = orden.LastIndexOf('(');
            camino = orden[..parentesis];
            string dentro = orden[(parentesis + 1)..^1].Trim();
            argumentos = dentro.Length == 0 ? new string[0] : dentro.Split(',');
        }
        else if (orden.Contains('='))
        {
            camino = orden[..orden.IndexOf('=')];
            valor = orden[(orden.IndexOf('=') + 1)..];
        }
        camino = camino.Trim();
        int punto = camino.IndexOf('.');
        GameObject objeto = GameObject.Find(camino[..punto]) ?? throw new ArgumentException("there is no object " + camino[..punto]);
        string[] miembros = camino[(punto + 1)..].Split('.');
        object destino = objeto.GetComponents<Component>().Prepend<object>(objeto)
            .FirstOrDefault(o => o.GetType().GetMember(miembros[0]).Length > 0) ?? throw new ArgumentException("no component has " + miembros[0]);
        foreach (string miembro in miembros[..^1]) destino = Leer(destino, miembro);
        string ultimo = miembros[^1];

        if (argumentos != null)
        {
            MethodInfo m = destino.GetType().GetMethods().FirstOrDefault(x => x.Name == ultimo && x.GetParameters().Length == argumentos.Length)
                ?? throw new ArgumentException($"no method {ultimo} with {argumentos.Length} arguments");
            object resultado = m.Invoke(destino, m.GetParameters().Select((p, i) => Convertir(argumentos[i], p.ParameterType)).ToArray());
            return m.ReturnType == typeof(void) ? null : $"{orden} -> {resultado}";
        }
        if (valor != null)
        {
            FieldInfo f = destino.GetType().GetField(ultimo);
            PropertyInfo p = destino.GetType().GetProperty(ultimo);
            if (f != null) f.SetValue(destino, Convertir(valor, f.FieldType));
            else p.SetValue(destino, Convertir(valor, p.PropertyType));
            return null;
        }
        return $"{camino} = {Leer(destino, ultimo)}";
    }

    static object Leer(object objeto, string miembro) =>
        objeto.GetType().GetField(miembro)?.GetValue(objeto)
        ?? objeto.GetType().GetProperty(miembro)?.GetValue(objeto);

    static object Convertir(string texto, Type tipo)
    {
        texto = texto.Trim().Trim('"');
        if (tipo.IsEnum) return Enum.Parse(tipo, texto);
        return tipo == typeof(string) ? texto : Convert.ChangeType(texto, tipo, CultureInfo.InvariantCulture);
    }
}
