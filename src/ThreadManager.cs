using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs work on background threads. Start gives the coroutine that owns the thread: the work gets
/// its thread id, the coroutine waits for it to end and then calls onComplete. Stop(id), or the
/// coroutine being dropped (stopped, or its owner destroyed), ends the thread at its next sleep.
/// </summary>
public static class ThreadManager
{
	private static Dictionary<int, Thread> _threads = new Dictionary<int, Thread>();
	private static int _lastThreadId;

	public static IEnumerator Start( Action<object> work, Action onComplete, float checkInterval )
	{
		int threadId = Interlocked.Increment( ref _lastThreadId );
		Thread thread = new Thread( () => Run( work, threadId ) );
		thread.IsBackground = true;
		lock( _threads )
		{
			_threads[ threadId ] = thread;
		}
		thread.Start();

		try
		{
			while( thread.IsAlive )
			{
				yield return checkInterval > 0 ? new WaitForSeconds( checkInterval ) : null;
			}
		}
		finally
		{
			Stop( threadId );
		}

		if( onComplete != null )
		{
			onComplete();
		}
	}

	public static void Stop( int threadId )
	{
		Thread thread;
		lock( _threads )
		{
			if( !_threads.TryGetValue( threadId, out thread ) )
			{
				return;
			}
			_threads.Remove( threadId );
		}

		thread.Interrupt();
		if( thread != Thread.CurrentThread )
		{
			thread.Join( 1000 );
		}
	}

	private static void Run( Action<object> work, int threadId )
	{
		try
		{
			work( threadId );
		}
		catch( ThreadInterruptedException )
		{
		}
		catch( Exception e )
		{
			Debug.LogException( e );
		}
		finally
		{
			lock( _threads )
			{
				_threads.Remove( threadId );
			}
		}
	}
}
