// The scenes the Player builds from the game's real classes, by name and build index.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// Build index order, as the game's build settings list them; 0 is the loader.
		public static readonly List<string> Names = new List<string> {
			"Loader", LevelNames.mainMenu, LevelNames.game, LevelNames.levelEditor, LevelNames.levelEditorMenu, LevelNames.obtaNoController };

		static readonly Dictionary<string, Action<bool>> builders = new Dictionary<string, Action<bool>> {
			{ "Loader", additive => Loader() },
			{ LevelNames.game, GameLevel },
			{ LevelNames.mainMenu, additive => MainMenu() },
			{ LevelNames.levelEditor, additive => LevelEditorScene() },
			{ LevelNames.obtaNoController, additive => ObtaNoControllerScene() },
		};

		public static void Install()
		{
			Engine.SceneNames = Names;
			Engine.SceneBuilder = Build;
		}

		public static bool Build(string name, bool additive)
		{
			Action<bool> build;
			if (!builders.TryGetValue(name, out build))
			{
				return false;
			}
			build(additive);
			return true;
		}

		// A GameObject with the given components, under an optional parent.
		public static GameObject Make(string name, Transform parent, params Type[] components)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			foreach (Type t in components)
			{
				go.AddComponent(t);
			}
			return go;
		}

		public static GameObject Place(string name, Transform parent, float x, float y, float z, params Type[] components)
		{
			GameObject go = Make(name, parent, components);
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		// A Button in front of its screen (z = -1), with a box collider of the given size and a renderer.
		public static GameObject Btn(string action, Transform parent, float x, float y, float w, float h, AudioClip sound)
		{
			GameObject go = Place(action, parent, x, y, -1, typeof(MeshRenderer), typeof(BoxCollider), typeof(Button));
			go.GetComponent<BoxCollider>().size = new Vector3(w, h, 0.1f);
			Button b = go.GetComponent<Button>();
			b.action = action;
			b.buttonAudioClip = sound;
			return go;
		}

		// Assets by name: the stand-in's Resources.Load gives a blank placeholder for each.
		static AudioClip Clip(string name)
		{
			return (AudioClip)Resources.Load(name, typeof(AudioClip));
		}

		static Material Mat(string name)
		{
			return (Material)Resources.Load(name, typeof(Material));
		}

		static Texture2D Tex(string name)
		{
			return (Texture2D)Resources.Load(name, typeof(Texture2D));
		}

		static GameObject Prefab(string name)
		{
			return (GameObject)Resources.Load(name, typeof(GameObject));
		}

		// The splash: LoaderSceneScript with its particle emitter and sound, and FirstLoad.
		static void Loader()
		{
			GameObject go = Make("Loader", null, typeof(ParticleEmitter), typeof(AudioSource), typeof(LoaderSceneScript), typeof(FirstLoad));
			AudioSource sound = go.GetComponent<AudioSource>();
			sound.playOnAwake = false;
			sound.clip = Clip("splash");
			go.GetComponent<LoaderSceneScript>().emitter = go.GetComponent<ParticleEmitter>();
		}
	}
}
